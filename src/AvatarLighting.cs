/*
 * Tints the avatar's two materials each frame, easing the current color toward a desired one that
 * can be pushed and popped on a stack while keeping the alpha set by the camera. A ray from above
 * the avatar toward the sun scales the color by shadowStrength when it hits a shadow caster. Flash
 * runs a coroutine that blinks the alpha and pauses the per-frame tint while it lasts, and DoReset
 * restores the start color on destroy and quit.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class AvatarLighting : MonoBehaviour {
	public Material material;
	public Material cutoutMaterial;
    public LayerMask shadowCasters;
    
    private GameManager gameManager;
	private Stack<Color> savedColors;
	private Color startColor;
	private Color currentColor;
	private Color desiredColor;
	private float alpha;
	private bool isFlashing;
	private Vector3 sunDir;
	private Transform thisTransform;

    public float damping = 3f;
	public float shadowStrength = 0.5f;
						
	// awake
	public void Awake() {
	    GameObject manager = GameObject.Find("_GameManager");
	    gameManager = manager.GetComponent<GameManager>();
	
		savedColors = new Stack<Color>();
		
		startColor = material.color;
		currentColor = startColor;
		desiredColor = startColor;
		
		alpha = 1f;
		
		// use the direction towards the sun to test for shadows
		GameObject directionalLight = GameObject.Find("Sun");
		// The direction toward the light is the opposite of its forward vector, read once at wake.
		sunDir = directionalLight.transform.TransformDirection(-Vector3.forward); 

		thisTransform = transform;
	}
	
	// push color
	public void PushColor(Color newColor) {
		// The new color takes the current alpha, so a fade set by the camera survives the push.
		savedColors.Push(desiredColor);
		desiredColor = newColor;
		desiredColor.a = alpha;
	}
	
	// pop color
	public void PopColor() {
		if(savedColors.Count != 0) {
			desiredColor = savedColors.Pop();
			desiredColor.a = alpha;
		}
	}
	
	// set alpha
	public void SetAlpha(float alpha) {
		this.alpha = alpha;
		desiredColor.a = alpha;
	}
	
	// do reset
	public void DoReset() {
        material.color = startColor;
	    cutoutMaterial.color = startColor;
		currentColor = startColor;
		desiredColor = startColor;
		savedColors = new Stack<Color>();
	}
	
	// on destroy
	public void OnDestroy() {
		DoReset();
	}
	
	// on quit
	public void OnApplicationQuit() {
		DoReset();
	}

	// update
	public void Update() {
		if(gameManager.avatarEnabled == false) {
			return;
		}
		
		if(isFlashing) {
			return;
		}
		
		currentColor = Color.Lerp(currentColor, desiredColor, damping * Time.deltaTime);
		
		float shadow = 1f;
        // The ray starts one unit above the pivot and has no length limit.
        if(Physics.Raycast(thisTransform.position + Vector3.up, sunDir, float.PositiveInfinity, shadowCasters.value) == true) {
			shadow = shadowStrength;
        }
		
		// The shadow scales only the color channels, and the alpha is put back after the multiply.
		float savedAlpha = currentColor.a;
		Color finalColor = currentColor * shadow;
		finalColor.a = savedAlpha;
		
        material.color = finalColor;
	    cutoutMaterial.color = finalColor;
	}
	
	// flash
	public void Flash(float flashingTime, float flashTime) {
		// A new flash replaces one still running.
		StopAllCoroutines();
		StartCoroutine(DoFlash(flashingTime, flashTime));
	}
	
	// do flash
	private IEnumerator DoFlash(float flashingTime, float flashTime) {
		// While this is set, Update skips its tint, so the color and alpha stop easing.
		isFlashing = true;
		Color color = currentColor;
		bool on = true;
		float time = 0f;
		float fTime = 0f;
		while(time <= flashingTime) {
			time += Time.deltaTime;
			fTime -= Time.deltaTime;
			// fTime starts at 0, so the very first frame drops the alpha to 0.5; after that it
			// toggles every flashTime seconds, using the color captured at the start.
			if(fTime <= 0f) {
				fTime = flashTime;
				if(on) {
					on = false;
					color.a = 0.5f;
					material.color = color;
					cutoutMaterial.color = color;
				} else {
					on = true;
					color.a = 1f;
					material.color = color;
					cutoutMaterial.color = color;
				}
			}
			yield return null;
		}
		// The flash always ends fully opaque, whatever alpha was set before it.
		color.a = 1f;
		material.color = color;
		cutoutMaterial.color = color;
		isFlashing = false;
	}
}
