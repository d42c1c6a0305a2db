/*
 * Records contacts as flags on the NPCMotor that set npcMotor in its Awake; the motor acts on them
 * on its next Update.
 */
using UnityEngine;

public class NPCSensor: MonoBehaviour
{
	public NPCMotor npcMotor;

	public void TouchedAvatar(RaycastHit hitInfo)
	{
		npcMotor.touchedSide = true;
		npcMotor.sideHitInfo = hitInfo;
	}

	public void PushDown(RaycastHit hitInfo)
	{
		npcMotor.touchedTop = true;
	}

	public void Punched()
	{
		npcMotor.punched = true;
	}

	public void ExitedZone()
	{
		npcMotor.exitedZone = true;
	}
}
