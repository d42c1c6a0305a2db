/*
 * Holds per-area camera settings and turns damage into either jewel loss or health loss. Avatar
 * looks up the GameManager once in Awake. ReceivedDamage spends jewels first and scatters the lost
 * ones as thrown Jewel instances. It touches health only once the avatar has no jewels.
 */
using UnityEngine;

[System.Serializable]
public class CameraHints {
	public bool enableSlopeAdjust = false;
    public Transform axis;
    public Mode mode = Mode.Relative;
    public float distance = 5.0f;
	// Azimuth ranges from -180 to 180: this is the y axis rotation	
	public float azimuth = -180.0f;
	// Altitude ranges from -90 to 90: this is the x axis rotation
	public float altitude = 15.0f;
	public float spring = 5.0f;
	public float delay = 300.0f;	
	public bool enableCameraControl = true;
		
	public enum Mode {
			Absolute,
			Relative,
			Axis
		}
}

public class Avatar : MonoBehaviour {
	public GameObject jewelPrefab;
	public int damageJewels = 8;
	
	private GameManager gameManager;

	/// <summary>
	/// The scene must contain a GameObject named "__LevelManager" with a LevelManager component.
	/// </summary>
	public void Awake () {	
		GameObject levelManagerGameObject = GameObject.Find("__LevelManager");
		LevelManager levelManager = levelManagerGameObject.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();
	}
	
	public void ReceivedDamage (int damage) {		
		int avatarJewels = gameManager.GetAvatarJewels();
		
		// With no jewels, the damage goes to health, and reaching zero health sends "Died" to this
		// GameObject.
		if (avatarJewels == 0) {
			gameManager.AvatarReceivedDamage(damage);
			if (gameManager.GetAvatarHealth() == 0) {
				SendMessage("Died");
			}
			
			return;
		}
		
		// At most damageJewels are lost. With 20 jewels and the default of 8, 8 are removed and 8
		// are thrown; with 5 jewels, all 5 go.
		if (avatarJewels > damageJewels) {
			gameManager.AddAvatarJewels(-damageJewels, false);
			avatarJewels = damageJewels;
		} else {
			gameManager.AddAvatarJewels(-avatarJewels, false);
		}
		
		// Throw some jewels
		Vector3 center = transform.position + (Vector3.up * 0.7f);
		
		float angle = 0;
		// avatarJewels is above zero here, so the division is defined. With 8 jewels the step is
		// π/4, which gives an even ring of throw directions.
		float step = 2*Mathf.PI/avatarJewels;
		
		for (int i=0; i<avatarJewels; i++) {
			GameObject jewelGameObject = Instantiate(jewelPrefab, center, Quaternion.identity) as GameObject;
			
			Jewel jewel = jewelGameObject.GetComponent<Jewel>();
			jewel.ThrowIt(new Vector3(Mathf.Cos(angle), 0 , Mathf.Sin(angle)));
	
			angle += step;
		}
	}
	
	public void ReceivedDamageNoJewels (int damage) {
		gameManager.AvatarReceivedDamage(damage);
	}
	
	public void ReceivedDamageNoJewelsHit (int damage) {
		gameManager.AvatarReceivedDamage(damage);
	}
	
	public void DeathAnimationFinished () {
		gameManager.AvatarDied();
	}
}
