/*
 * Moves an NPC with a CharacterController, using the steering behaviour chosen in
 * steeringBehavior, which NPCAI sets. Each Update, once the avatar is enabled and a one-second
 * delay has passed, it first handles contact flags written by child NPCSensor components. A punch
 * kills the NPC, a top touch sends AvatarTouchedTop, and a side touch sends AvatarTouchedSide to
 * every component, NPCAI included. It then adds the behaviour's acceleration to horizontal
 * velocity, caps the speed, applies gravity, moves, faces the direction of travel and applies
 * drag. The avatar is found by name and cached, and it is looked up again whenever that reference
 * is missing.
 */
using UnityEngine;
using System;

public class NPCMotor: MonoBehaviour
{
	public enum SteeringBehavior
	{
		Seek,
		Flee,
		Arrive,
		Pursue,
		Evade,
		Wander,
		FollowPath,
		Stop,
		Ram
	}

	[NonSerialized]
	public bool touchedSide;
	[NonSerialized]
	public bool touchedTop;
	[NonSerialized]
	public bool exitedZone;
	[NonSerialized]
	public bool punched;
	[NonSerialized]
	public RaycastHit sideHitInfo;

	public SteeringBehavior steeringBehavior;
	public SteerSeekFlee seek;
	public SteerSeekFlee flee;
	public SteerSeekArrive arrive;
	public SteerPursueEvade pursue;
	public SteerPursueEvade evade;
	public SteerWander wander;
	public SteerFollowPath followPath;
	public SteerRam ram;
	public Hit hit;

	public GameObject jewelPrefab;	// to drop
	public GameObject deathPrefab;	// tornado or whatever

	public float maxSpeed = 3.0f;

	public float drag = 0.01f;
	public float gravity = 14.0f;

	private float startupDelay = 1;

	private Vector3 steering;
	private Vector3 hVelocity;	// horizontal velocity
	private Vector3 vVelocity;	// vertical velocity
	private float wanderOrientation;
	private CharacterController controller;
	/// <summary>
	/// The magnitude of the configured hit impulse is kept because AvatarTouchedSide overwrites
	/// hit.hitImpulse with a directed vector.
	/// </summary>
	private float hitImpulse;
	private GameManager gameManager;
	private Transform avatarTransform;
	private AvatarMotor avatarMotor;
	private Transform thisTransform;

	public void Awake()
	{
		// Note: this assumes there is only one level manager per scene.
		GameObject goLevelManager = GameObject.Find("__LevelManager");
		LevelManager levelManager = goLevelManager.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();

		// These are used often.
		thisTransform = transform;
		controller = GetComponent<CharacterController>();

		// Child sensors are given this motor so that they know where to write their contact flags.
		NPCSensor[] sensors = GetComponentsInChildren<NPCSensor>();
		foreach (NPCSensor sensor in sensors)
			sensor.npcMotor = this;
	}

	public void Start()
	{
		hitImpulse = hit.hitImpulse.magnitude;
	}

	public void Update()
	{
		if (!gameManager.avatarEnabled)
			return;

		if (startupDelay > 0)
		{
			startupDelay -= Time.deltaTime;
			return;
		}

		if (punched)
		{
			DoDeath(false);
			return;
		}

		if (touchedTop)
		{
			SendMessage("AvatarTouchedTop");
			return;
		}
		else if (touchedSide)
		{
			SendMessage("AvatarTouchedSide", sideHitInfo);
		}

		// Clearing the flags means one contact produces one message, until a sensor sets them
		// again.
		touchedTop = false;
		touchedSide = false;

		Steer();
		hVelocity += steering * Time.deltaTime;

		// cap speed
		float speed = hVelocity.magnitude;
		// Example: a speed of 4 with maxSpeed 3 scales the velocity by 0.75, which keeps its
		// direction.
		if (speed > maxSpeed)
			hVelocity *= maxSpeed / speed;

		vVelocity += -Vector3.up * gravity * Time.deltaTime;

		controller.Move((hVelocity + vVelocity) * Time.deltaTime);

		// Resetting the fall speed on the ground keeps gravity from building up while the NPC
		// stands.
		if (controller.isGrounded)
			vVelocity.y = 0;

		// Rotation is skipped at zero velocity because LookRotation needs a direction.
		if (hVelocity != Vector3.zero)
			thisTransform.rotation = Quaternion.LookRotation(hVelocity);

		// Example: with drag 0.01 at 60 fps, the velocity is multiplied by about 0.99983 each
		// frame.
		hVelocity *= 1 - drag * Time.deltaTime;
	}

	private void Steer()
	{
		// Steering is rebuilt every frame; the behaviour methods add to it or assign it.
		steering = Vector3.zero;

		switch (steeringBehavior)
		{
		case SteeringBehavior.Seek: SteerSeek(); break;
		case SteeringBehavior.Flee: SteerFlee(); break;
		case SteeringBehavior.Arrive: SteerArrive(); break;
		case SteeringBehavior.Pursue: SteerPursue(); break;
		case SteeringBehavior.Evade: SteerEvade(); break;
		case SteeringBehavior.Wander: SteerWander(); break;
		case SteeringBehavior.FollowPath: SteerFollowPath(); break;
		case SteeringBehavior.Stop: SteerStop(); break;
		case SteeringBehavior.Ram: SteerRam(); break;
		default:
			break;
		}
	}

	private void SteerSeek()
	{
		Vector3 dir = GetAvatarTransform().position - thisTransform.position;
		dir = Utils.ProjectOntoPlane(dir, Vector3.up);
		dir.Normalize();

		steering += dir * seek.maxAcceleration;
	}

	private void SteerFlee()
	{
		Vector3 dir = thisTransform.position - GetAvatarTransform().position;
		dir = Utils.ProjectOntoPlane(dir, Vector3.up);
		dir.Normalize();

		steering += dir * flee.maxAcceleration;
	}

	private void SteerArrive()
	{
		// Seek towards target and slow down as we approach.

		Vector3 dir = GetAvatarTransform().position - thisTransform.position;

		// Ok in anything but a racing game.
		dir = Utils.ProjectOntoPlane(dir, Vector3.up);

		float distance = dir.magnitude;

		// Inside targetRadius no steering is applied, so only drag slows the NPC. Example: with
		// slowRadius 6, distance 3 and maxSpeed 3, targetSpeed is 1.5.
		if (distance < arrive.targetRadius)
			return;

		float targetSpeed;
		if (distance > arrive.slowRadius)
			targetSpeed = maxSpeed;
		else
			targetSpeed = maxSpeed * distance / arrive.slowRadius;

		Vector3 targetVelocity = dir.normalized * targetSpeed;

		// Dividing by timeToTarget aims to reach the target velocity within that time, and the
		// result is then clamped to maxAcceleration.
		steering = targetVelocity - hVelocity;
		steering /= arrive.timeToTarget;

		// Clamp it.
		float steeringMagnitude = steering.magnitude;
		if (steeringMagnitude > arrive.maxAcceleration)
			steering *= arrive.maxAcceleration / steeringMagnitude;
	}

	private void SteerPursue()
	{
		Vector3 targetPos = GetAvatarTransform().position;

		Vector3 diff = targetPos - thisTransform.position;
		diff = Utils.ProjectOntoPlane(diff, Vector3.up);
		float dist = diff.magnitude;

		float speed = hVelocity.magnitude;

		float prediction;

		// Look-ahead time: if the NPC could not cover the distance within maxPrediction at its
		// current speed, maxPrediction is used; otherwise the time to cover it is used. Example:
		// dist 4 and maxPrediction 0.5 give 0.5 at speed 2, or 0.4 at speed 10.
		if (speed <= dist / pursue.maxPrediction)
			prediction = pursue.maxPrediction;
		else
			prediction = dist / speed;

		targetPos += GetAvatarVelocity() * prediction;

		diff = targetPos - thisTransform.position;
		diff = Utils.ProjectOntoPlane(diff, Vector3.up);
		diff.Normalize();
		steering += diff * pursue.maxAcceleration;
	}

	private void SteerEvade()
	{
		Vector3 targetPos = GetAvatarTransform().position;

		Vector3 diff = targetPos - thisTransform.position;
		diff = Utils.ProjectOntoPlane(diff, Vector3.up);
		float dist = diff.magnitude;

		float speed = hVelocity.magnitude;

		float prediction;

		if (speed <= dist / evade.maxPrediction)
			prediction = evade.maxPrediction;
		else
			prediction = dist / speed;

		// The avatar's predicted position is found the same way as in pursue, but the NPC steers
		// away from it.
		targetPos += GetAvatarVelocity() * prediction;

		diff = thisTransform.position - targetPos;
		diff = Utils.ProjectOntoPlane(diff, Vector3.up);
		diff.Normalize();
		steering += diff * evade.maxAcceleration;
	}

	private void SteerWander()
	{
		// A random drift, scaled by wanderRate and the frame time, accumulates in
		// wanderOrientation. It picks a point on a circle of wanderRadius centred wanderOffset
		// ahead, and the NPC steers toward that point.
		wanderOrientation += Utils.RandomBinomial() * wander.wanderRate * Time.deltaTime;

		Vector3 dir = thisTransform.TransformDirection(Vector3.forward);

		// targetOrientation = orientation + wanderOrientation
		float targetOrientation = Utils.AddAngles(
			wanderOrientation,
			Utils.VectorToOrientation(dir));

		// Calculate the center of the wander circle.
		Vector3 targetPosition = thisTransform.position + dir * wander.wanderOffset;

		targetPosition += Utils.OrientationToVector(targetOrientation) * wander.wanderRadius;

		Vector3 diff = targetPosition - thisTransform.position;
		diff.Normalize();
		steering += diff * wander.maxAcceleration;
	}

	private void SteerFollowPath()
	{
		// The parameter returned for the nearest point is advanced by targetOffset and turned back
		// into a position, so the NPC aims ahead along the path.
		float param = followPath.path.NearestPointOnPath(thisTransform.position);
		Vector3 targetPosition = followPath.path.DistanceToPoint(param + followPath.targetOffset);

		Vector3 dir = targetPosition - thisTransform.position;
		dir = Utils.ProjectOntoPlane(dir, Vector3.up);	// needed because we use DistanceToPoint() above
		dir.Normalize();
		steering += dir * followPath.maxAcceleration;
	}

	private void SteerStop()
	{
		// Example: a velocity of 3 at dt 1/60 gives a steering of -180, which cancels the velocity
		// within one frame.
		steering += -hVelocity / Time.deltaTime;	// accelerate in opposite direction to stop fast
	}

	private void SteerRam()
	{
		// The direction is computed once per ram, since RamState zeroes it on entry, and it then
		// stays fixed for the whole charge.
		if (ram.direction == Vector3.zero)
		{
			ram.direction = GetAvatarTransform().position - thisTransform.position;
			ram.direction = Utils.ProjectOntoPlane(ram.direction, Vector3.up);
			ram.direction.Normalize();
		}

		steering += ram.direction * ram.maxAcceleration;
	}

	public Transform GetAvatarTransform()
	{
		// Unity's boolean test on an object is also false once that object has been destroyed, so
		// after the avatar respawns it is looked up again.
		if (!avatarTransform)
			AvatarRespawned();

		return avatarTransform;
	}

	private Vector3 GetAvatarVelocity()
	{
		if (!avatarMotor)
			AvatarRespawned();

		return Utils.ProjectOntoPlane(avatarMotor.velocity, Vector3.up);
	}

	private AvatarMotor GetAvatarMotor()
	{
		if (!avatarMotor)
			AvatarRespawned();

		return avatarMotor;
	}

	public void AvatarRespawned()
	{
		// The lookup uses a root object named "Avatar".
		GameObject goAvatar = GameObject.Find("/Avatar");
		avatarTransform = goAvatar.transform;
		avatarMotor = goAvatar.GetComponent<AvatarMotor>();
	}

	public void AvatarTouchedSide(RaycastHit hitInfo)
	{
		Vector3 dir = hitInfo.point - transform.position;
		dir = Utils.ProjectOntoPlane(dir, Vector3.up);
		// The impulse keeps its original magnitude but points horizontally from the NPC toward the
		// contact point.
		hit.hitImpulse = hitImpulse * dir.normalized;
		GetAvatarMotor().HitBy(hit);
	}

	public void AvatarTouchedTop()
	{
		GetAvatarMotor().KillJump();
		DoDeath(true);
	}

	/// <summary>
	/// Spawns the death effect and a jewel, then throws the jewel in a random direction after a top
	/// touch, or away from the avatar after a punch, and destroys the NPC.
	/// </summary>
	private void DoDeath(bool randomJewelDir)
	{
		Instantiate(deathPrefab, thisTransform.position, Quaternion.identity);

		// Drop a jewel.
		GameObject jewelGameObject = Instantiate(
			jewelPrefab,
			thisTransform.position,
			Quaternion.identity) as GameObject;

		Jewel jewel = jewelGameObject.GetComponent<Jewel>();

		Vector3 jewelDir;
		if (randomJewelDir)
		{
			jewelDir = Utils.OrientationToVector(UnityEngine.Random.Range(0f, 360f));
		}
		else
		{
			jewelDir = thisTransform.position - GetAvatarTransform().position;
			jewelDir = Utils.ProjectOntoPlane(jewelDir, Vector3.up);
			jewelDir.Normalize();
		}

		jewel.ThrowIt(jewelDir);

		// Remove the NPC.
		Destroy(gameObject);
	}
}
