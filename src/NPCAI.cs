/*
 * Drives one NPC with a finite state machine whose states set the NPCMotor steering mode, schedule
 * timed transitions and send animation messages such as "Walking" and "Running" through
 * SendMessage. Each Update, once the avatar is enabled and a one-second startup delay has run out,
 * the FSM is updated. GlobalState sends the NPC back to patrol when the motor reports a zone exit,
 * and it checks avatar visibility, which sets the detectedAvatar and canRam flags that the current
 * state reads. The usual cycle is patrol, pursue, a pause, a ram, another pause, then search and
 * back to patrol.
 */
using UnityEngine;

public class NPCAI : MonoBehaviour
{
	/// <summary>
	/// Each state object is created once per NPC and reused, so transitions pass these same
	/// references to fsm.GotoState.
	/// </summary>
	private State<NPCAI, NPCMessage> patrolState = new PatrolState();
	private State<NPCAI, NPCMessage> returnToPatrolState = new ReturnToPatrolState();
	private State<NPCAI, NPCMessage> pursueState = new PursueState();
	private State<NPCAI, NPCMessage> ramState = new RamState();
	private State<NPCAI, NPCMessage> beforeRamState = new BeforeRamState();
	private State<NPCAI, NPCMessage> afterRamState = new AfterRamState();
	private State<NPCAI, NPCMessage> searchState = new SearchState();

	public float viewDistance = 10;
	public float viewAngle = 90;

	public float ramDistance = 5;
	public float ramAngle = 20;

	public float ramSpeed = 8;
	public float ramTime = 1.2f;

	public float timeBeforeRam = 3;
	public float beforeRamPause = 0.8f;
	public float afterRamPause = 2;

	public float timeBeforeSearch = 5;
	public float timeBeforeReturnToPatrol = 10;
	public float returnToZoneTime = 2;

	/// <summary>
	/// Cosines of half the view and ram cone angles are computed once in Start, so visibility
	/// checks can compare a dot product directly instead of working out an angle.
	/// </summary>
	private float viewAngleCos;
	private float ramAngleCos;
	private float savedSpeed;
	private bool detectedAvatar;
	private bool canRam;
	/// <summary>
	/// Set by PursueState's timer after timeBeforeRam seconds of pursuit, and only then can
	/// CheckAvatarVisibility set canRam.
	/// </summary>
	private bool couldRam;
	private bool exitedZone;
	/// <summary>
	/// Time.time of the last sighting or side touch; PursueState switches to searching once this is
	/// timeBeforeSearch seconds old.
	/// </summary>
	private float lastDetectedTime;
	private float searchStartTime;
	/// <summary>
	/// Seconds still to wait before the FSM runs; this only counts down while the avatar is
	/// enabled.
	/// </summary>
	private float startupDelay = 1;
	/// <summary>
	/// A single timer event id shared by all states, so each state that schedules an event cancels
	/// it in OnExit before the next state reuses the field.
	/// </summary>
	private int eventId;
	private NPCMotor motor;
	private Transform thisTransform;
	private GameManager gameManager;
	private FSM<NPCAI, NPCMessage> fsm;

	public void Awake()
	{
		// Note: this assumes there is only one level manager per scene.
		GameObject goLevelManager = GameObject.Find("__LevelManager");
		LevelManager levelManager = goLevelManager.GetComponent<LevelManager>();
		gameManager = levelManager.GetGameManager();

		motor = GetComponent<NPCMotor>();
		thisTransform = transform;
	}

	public void Start()
	{
		// Example: viewAngle 90 gives cos(45°) ≈ 0.707, so the avatar is seen only within 45
		// degrees either side of forward.
		viewAngleCos = Mathf.Cos(viewAngle * 0.5f * Mathf.Deg2Rad);
		ramAngleCos = Mathf.Cos(ramAngle * 0.5f * Mathf.Deg2Rad);

		// StartState switches to patrol as soon as it is entered, so the NPC starts patrolling
		// right away.
		fsm = new FSM<NPCAI, NPCMessage>(this, new GlobalState(), new StartState());
	}

	public void Update()
	{
		// While the avatar is disabled, neither the startup delay nor the FSM advances.
		if (!gameManager.avatarEnabled)
			return;

		if (startupDelay > 0)
		{
			startupDelay -= Time.deltaTime;
			return;
		}

		fsm.Update();
	}

	/// <summary>
	/// No message types are defined, and GlobalState.OnMessage returns false for any message.
	/// </summary>
	private enum NPCMessageType
	{
	}

	private struct NPCMessage
	{
		public NPCMessageType type;
		public object info;

		public NPCMessage(NPCMessageType type, object info)
		{
			this.type = type;
			this.info = info;
		}
	}

	private class GlobalState: State<NPCAI, NPCMessage>
	{
		public override void Update()
		{
			// The motor's flag is cleared when ReturnToPatrolState is entered, which stops this
			// transition from repeating on every frame.
			if (owner.motor.exitedZone)
				fsm.GotoState(owner.returnToPatrolState);

			owner.CheckAvatarVisibility();
		}

		public override bool OnMessage(NPCMessage message)
		{
			return false;
		}
	}

	private class StartState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.SendMessage("Walking");

			fsm.GotoState(owner.patrolState);
		}
	}

	private class PatrolState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.FollowPath;
			owner.detectedAvatar = false;
		}

		public override void Update()
		{
			if (owner.detectedAvatar)
			{
				fsm.GotoState(owner.pursueState);
				return;
			}
		}
	}

	private class ReturnToPatrolState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.FollowPath;
			// FollowPath steering has returnToZoneTime seconds to bring the NPC back before it
			// counts as patrolling again.
			owner.eventId = fsm.GetTimer().ScheduleEvent(owner.returnToZoneTime, ReturnedToZone);
			owner.motor.exitedZone = false;

			owner.SendMessage("Walking");
		}

		public override void OnExit()
		{
			fsm.GetTimer().CancelEvent(owner.eventId);
		}

		public void ReturnedToZone()
		{
			fsm.GotoState(owner.patrolState);
		}
	}

	private class PursueState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			// A ram is allowed only after timeBeforeRam seconds of pursuit, because CouldRam sets
			// the flag that CheckAvatarVisibility requires.
			owner.eventId = fsm.GetTimer().ScheduleEvent(owner.timeBeforeRam, CouldRam);
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.Pursue;
			owner.canRam = false;
			owner.couldRam = false;

			owner.SendMessage("AvatarDetection");
		}

		public override void Update()
		{
			if (owner.canRam)
			{
				fsm.GotoState(owner.beforeRamState);
				return;
			}

			// Example: with timeBeforeSearch 5 and a last sighting at t=12, searching begins at
			// t=17 unless the avatar is seen again first.
			if (Time.time - owner.lastDetectedTime >= owner.timeBeforeSearch)
			{
				fsm.GotoState(owner.searchState);
				return;
			}
		}

		public override void OnExit()
		{
			fsm.GetTimer().CancelEvent(owner.eventId);
		}

		public void CouldRam()
		{
			owner.couldRam = true;
		}
	}

	private class RamState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.Ram;

			// The normal speed is saved here so that OnExit restores it however the ram ends.
			owner.savedSpeed = owner.motor.maxSpeed;
			owner.motor.maxSpeed = owner.ramSpeed;

			// Avoid the NPC steering towards the avatar after they pass since that looks
			// like they are turning around.
			owner.motor.ram.direction = Vector3.zero;

			owner.eventId = fsm.GetTimer().ScheduleEvent(owner.ramTime, EndRam);
		}

		public override void OnExit()
		{
			fsm.GetTimer().CancelEvent(owner.eventId);
			owner.motor.maxSpeed = owner.savedSpeed;
		}

		public void EndRam()
		{
			fsm.GotoState(owner.afterRamState);
		}
	}

	private class BeforeRamState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			// Stop steering cancels the horizontal velocity, so the NPC halts during the pause
			// before the ram.
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.Stop;
			owner.eventId = fsm.GetTimer().ScheduleEvent(owner.beforeRamPause, EndPause);

			owner.SendMessage("Running");
		}

		public override void OnExit()
		{
			fsm.GetTimer().CancelEvent(owner.eventId);
		}

		public void EndPause()
		{
			fsm.GotoState(owner.ramState);
		}
	}

	private class AfterRamState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.Stop;
			owner.eventId = fsm.GetTimer().ScheduleEvent(owner.afterRamPause, EndPause);

			owner.SendMessage("Stopping");
		}

		public override void OnExit()
		{
			fsm.GetTimer().CancelEvent(owner.eventId);

			// "Walking" is sent on exit whatever state comes next.
			owner.SendMessage("Walking");
		}

		public void EndPause()
		{
			fsm.GotoState(owner.searchState);
		}
	}

	private class SearchState: State<NPCAI, NPCMessage>
	{
		public override void OnEnter()
		{
			owner.motor.steeringBehavior = NPCMotor.SteeringBehavior.Wander;
			// The search time limit is measured from entering this state; with
			// timeBeforeReturnToPatrol 10 it gives up after more than 10 seconds.
			owner.searchStartTime = Time.time;
			// Cleared so that only a sighting made during the search starts another pursuit.
			owner.detectedAvatar = false;

			owner.SendMessage("Walking");
		}

		public override void Update()
		{
			if (owner.detectedAvatar)
			{
				fsm.GotoState(owner.pursueState);
				return;
			}

			if (Time.time - owner.searchStartTime > owner.timeBeforeReturnToPatrol)
			{
				fsm.GotoState(owner.patrolState);
				return;
			}
		}
	}

	/// <summary>
	/// Gets the horizontal direction to the avatar and normalises it. Its dot product with forward
	/// is the cosine of the angle between them. The avatar is detected inside viewDistance and the
	/// view cone, and a ram is allowed only inside the shorter ramDistance and narrower ram cone
	/// after couldRam is set.
	/// </summary>
	private void CheckAvatarVisibility()
	{
		Vector3 targetDir;
		float distance;
		float angleCos;

		targetDir = motor.GetAvatarTransform().position - thisTransform.position;
		targetDir = Utils.ProjectOntoPlane(targetDir, Vector3.up);

		distance = targetDir.magnitude;
		if (distance == 0)
			return;	// cannot see because we are on top of it (cannot normalize here)

		targetDir /= distance;
		angleCos = Vector3.Dot(targetDir, thisTransform.TransformDirection(Vector3.forward));

		if (distance <= viewDistance && angleCos >= viewAngleCos)
			AvatarDetected();

		// canRam is only reset when PursueState is entered again.
		if (couldRam && distance <= ramDistance && angleCos >= ramAngleCos)
			canRam = true;
	}

	private void AvatarDetected()
	{
		detectedAvatar = true;
		lastDetectedTime = Time.time;
	}

	/// <summary>
	/// A side touch counts as a sighting even when the avatar is outside the view cone.
	/// </summary>
	public void AvatarTouchedSide(RaycastHit hitInfo)
	{
		AvatarDetected();
	}
}
