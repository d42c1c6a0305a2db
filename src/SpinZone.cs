using UnityEngine;

public class SpinZone : MonoBehaviour
{
	public SpinInfo spin;

    private AvatarMotor avatarMotor;

    public void Awake()
    {
        // The spin axis follows the zone's local up, so tilting the zone tilts the spin.
        spin.axis = transform.TransformDirection(Vector3.up);
    }

    public void OnTriggerEnter(Collider collider)
	{
        GameObject otherObject = collider.gameObject;
        if (otherObject.tag != "Avatar")
        {
            return;
        }

        GetAvatarMotor().DoSpin(spin);
	}

    private AvatarMotor GetAvatarMotor()
    {
        if (!avatarMotor)
        {
            AvatarRespawned();
        }
        return avatarMotor;
    }

    /// <summary>
    /// Public so the lookup can be refreshed when a new avatar replaces the old one.
    /// </summary>
    public void AvatarRespawned()
    {
        // Looks up a root object named exactly "Avatar".
        avatarMotor = GameObject.Find("/Avatar").GetComponent<AvatarMotor>();
    }
}
