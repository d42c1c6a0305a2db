/*
 * Moves a character each physics step through a finite state machine and resolves its collisions
 * with raycasts. FixedUpdate runs fsm.Update only while the game manager enables the avatar. The
 * current state reads the public input fields, sets velocity, currentDirection and currentSpeed,
 * and calls Move or SpinMove. Those calls shift the transform and then push it out of obstacles on
 * the obstacles layer; they also update isGrounded and the platform the avatar stands on. Other
 * objects call HitBy, TubeGrab, TouchedVoid and similar methods, which post AvatarMessages to the
 * same machine. The states report changes to other components through SendMessage strings such as
 * "Walking" or "Jumping". Start has to run before the first FixedUpdate, because it builds
 * radiusRays and fsm.
 */
using UnityEngine;

public class AvatarMotor : MonoBehaviour {
	
	public float height = 1.2f;
	public float radius = 0.4f;
	/// <summary>
	/// Replaces radius for the step-height horizontal rays while isGliding is set. The head-height
	/// fallback ray still uses radius.
	/// </summary>
	public float glideRadius = 1.0f;
	/// <summary>
	/// Collision rays start this far above the feet. Ledges lower than this are missed by the
	/// step-height horizontal rays, and the ground ray lifts the avatar onto them instead.
	/// </summary>
	public float stepOffset = 0.35f;
	/// <summary>
	/// The ground ray starts groundMargin above the step point and ends groundGap below the feet.
	/// After a hit the avatar is lowered by groundGap, so the next step's ray still reaches the
	/// same floor.
	/// </summary>
	public float groundMargin = 0.5f;
	public float groundGap = 0.02f;
	/// <summary>
	/// Number of evenly spaced horizontal rays, built once in Start. Later changes do nothing
	/// because CheckCollisions loops over radiusRays.Length.
	/// </summary>
	public int radiusRaysCount = 16;
	
	public LayerMask obstacles;
	
	public float speed  = 4.5f;
	/// <summary>
	/// Per-second Lerp factor that WalkState uses to move currentSpeed toward the target speed.
	/// </summary>
	public float speedDamping = 6f;
	
	public float glideSpeed = 6f;
	public float glideDropFactor = 5f;
	public float glideTurnFactor = 100f;
	
	public float stopSpeed = 0.01f;
	
	public float gravity = 14f;
	public float jumpImpulse = 5.5f;
	public float extraJumpImpulse = 3f;
	public float doubleJumpImpulse = 8.5f;
	/// <summary>
	/// A double jump is allowed only while the absolute vertical speed is at most this value.
	/// </summary>
	public float maxSpeedForDoubleJump = 100.0f;
	/// <summary>
	/// Once jump has been held this long during a jump, extraJumpImpulse is added a single time.
	/// </summary>
	public float extraJumpImpulseTime = 0.14f;
	public float extraJumpSpeedFactor = 1.2f;
	/// <summary>
	/// A jump press no older than this still triggers a jump. This covers presses made just before
	/// landing, and a jump press just after a spin starts a glide.
	/// </summary>
	public float jumpTimeMargin = 0.1f;
	
	public float jumpControlForward = 5f;
	public float jumpControlBackward = 16f;
	public float jumpControlSides = 10f;
	public float jumpControlMinSpeed = 1f;
	
	public float pitchFactor = 350f;
	public float maxPitch = 20f;
	public float pitchResetDamping = 5f;
	
	public float rollFactor = 100f;
	public float maxRoll = 20f;
	public float rollResetDamping = 5f;
	
	public float switchDirectionDelay = 0.2f;
	
	public float climbUpSpeed = 3f;
	public float climbDownSpeed = 4f;
	public float climbTurnFactor = 100f;
	public float climbToJumpSpeed = 5f;
	public float tubeOffset = 0.25f;
	
	/// <summary>
	/// Both fall values are negative speeds. GlobalState turns a landing speed below
	/// maxSafeFallSpeed into damage, with one more point for each further fallSpeedExtraDamage.
	/// </summary>
	public float maxSafeFallSpeed = -15f;
	public float fallSpeedExtraDamage = -10f;
	public float fallStunnedTime = 0.6f;
	public float pushFactor = 1.1f;
	public float hitInvulnerableTime = 4f;
	public float invulnerableFlashTime = 0.2f;
	
	public Transform pitchTransform, rollTransform;  // the transforms that will pitch and roll when gliding
	
	/// <summary>
	/// Written from outside each step and read by the states. rawInputDirection.x steers and
	/// rawInputDirection.z pitches or climbs while gliding and climbing. WalkState may zero
	/// inputDirection just after a glide.
	/// </summary>
	[System.NonSerialized] public Vector3 inputDirection, rawInputDirection;
	[System.NonSerialized] public bool inputJump, inputSpin, inputPunch;
	[System.NonSerialized] public float currentSpeed;
	/// <summary>
	/// World units per second. Move receives velocity multiplied by Time.deltaTime.
	/// </summary>
	[System.NonSerialized] public Vector3 velocity;
	
	/// <summary>
	/// True only between WalkState.OnEnter and WalkState.OnExit.
	/// </summary>
	[System.NonSerialized] public bool canLook;
	/// <summary>
	/// True only while HitState is active.
	/// </summary>
	[System.NonSerialized] public bool wasHit;
	
	private Transform thisTransform;
	private GameManager gameManager;
	private AvatarLighting avatarLighting;
	
	/// <summary>
	/// isGliding widens the collision radius. isDrowning blocks both landing transitions and fall
	/// damage.
	/// </summary>
	private bool isGrounded, isGliding, isDrowning, isBurning;
	private bool alive;
	/// <summary>
	/// Unit directions in the XZ plane, built in Start.
	/// </summary>
	private Vector3[] radiusRays;
	/// <summary>
	/// currentDirection is the walking and facing direction. newDirection holds a pending reversal
	/// that SwitchDirectionState applies. jumpDirection is frozen at take-off and defines the axes
	/// for air control.
	/// </summary>
	private Vector3 currentDirection, newDirection, jumpDirection;
	private float speedOnJump;
	private float pitch, roll;
	/// <summary>
	/// lastJumpTime is the Time.time of the latest jump press. jumpDownTime is how long that press
	/// has been held. GlobalState keeps both up to date.
	/// </summary>
	private float lastJumpTime;
	private float jumpDownTime;
	/// <summary>
	/// While true, landing on a collider sends it PushDown. JumpState clears it during the rising
	/// part of a jump.
	/// </summary>
	private bool goingDown;
	/// <summary>
	/// Input values from the previous step, used to detect presses.
	/// </summary>
	private bool oldInputJump, oldInputSpin, oldInputPunch;
	private bool jumpedExtra, didDoubleJump, didGlide, didSpin, jumpReleased;
	/// <summary>
	/// Set by any raycast hit in the collision checks. GlideState and SpinState reset it on entry.
	/// </summary>
	private bool hitSomething;
	
	/// <summary>
	/// Set by TubeGrab before the Tube message is posted, so ClimbState.OnEnter can read them.
	/// </summary>
	private Vector3 tubeCenter;
	private float tubeMax, tubeMin;
	private float drownSpeed;
	
	/// <summary>
	/// Non-null while a hit is being handled. Fall, jump and glide do not land while it is set, and
	/// HitState.OnExit clears it.
	/// </summary>
	private Hit currentHit;
	private SpinInfo currentSpin;
	private float stunnedTime;
	private float invulnerableTime;
	
	/// <summary>
	/// Output of the most recent raycast. CheckCollisions reads it right after the ground ray to
	/// find the platform, so no raycast may run in between.
	/// </summary>
	private RaycastHit hitInfo;
	/// <summary>
	/// Filled when the avatar is grounded. On the next step CheckPlatform compares the platform's
	/// current transform with these recorded point and rotation values to carry the avatar along.
	/// </summary>
	private Transform activePlatform;
	private Vector3 platformVelocity;
	private Vector3 activeLocalPoint;
	private Vector3 activeGlobalPoint;
	private Quaternion activeLocalRotation;
	private Quaternion activeGlobalRotation;
	
	private PunchZone[] punchZones;
	
	/// <summary>
	/// Message kinds posted to fsm by the public entry points and by the states themselves.
	/// </summary>
	private enum AvatarMessageType {
		Hit, Damage, HitGround, Spin, Punch, PunchEnded, Tube, VoidFall, Drown, KillJump, Fire, HitNoJewels
	}
	
	/// <summary>
	/// Hit and HitNoJewels carry a Hit, Damage carries an int, HitGround carries a float vertical
	/// speed, Spin carries a SpinInfo; the rest carry null.
	/// </summary>
	private struct AvatarMessage {
		public AvatarMessageType type;
		public object info;
		
		public AvatarMessage(AvatarMessageType type, object info){
			this.type = type;
			this.info = info;
		}
	}
	
	private FSM<AvatarMotor, AvatarMessage> fsm;
	
	/// <summary>
	/// Each state is created once and reused, so fields such as JumpState.jumpStart persist between
	/// visits. DelayState is the exception: WalkState creates a new one for each reversal.
	/// </summary>
	private SwitchDirectionState switchDirectionState = new SwitchDirectionState();
	private WalkState walkState = new WalkState();
	private FallState fallState = new FallState();
	private JumpState jumpState = new JumpState();
	private GlideState glideState = new GlideState();
	private PunchState punchState = new PunchState();
	private SpinState spinState = new SpinState();
	private ClimbState climbState = new ClimbState();
	private HitState hitState = new HitState();
	private StunnedState stunnedState = new StunnedState();	
	private DeathState deathState = new DeathState();
	private DrownState drownState = new DrownState();
	private BurnState burnState = new BurnState();

	/// <summary>
	/// GameObject.Find returns null when no "__LevelManager" object exists, and the GetComponent
	/// call that follows then throws. Each child PunchZone gets a reference back to this motor.
	/// </summary>
	public void Awake () {
		
		thisTransform = transform;
		GameObject levelManager = GameObject.Find("__LevelManager");
		LevelManager lm = levelManager.GetComponent<LevelManager>();
		gameManager = lm.GetGameManager();
		
		avatarLighting = GetComponent<AvatarLighting>();
		
		punchZones = GetComponentsInChildren<PunchZone>();
		foreach (PunchZone zone in punchZones) {
			zone.avatarMotor = this;
		}
	}
	
	public void Start () {
		
		alive = true;
		
		velocity = Vector3.zero;
		currentDirection = thisTransform.TransformDirection(Vector3.forward);
		currentSpeed = 0f;
		// Set far in the past so the jump-buffer test Time.time - lastJumpTime < jumpTimeMargin is
		// false at start.
		lastJumpTime = -100f;
		
		isGrounded = false;
		radiusRays = new Vector3[radiusRaysCount];
		// With 16 rays the spacing is 2π/16, or 22.5°. The first ray points along +X.
		float angle = 0f, delta = 2f * Mathf.PI / (float)radiusRaysCount;
		for (int i = 0; i < radiusRaysCount; i++) {
			radiusRays[i] = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
			angle += delta;
		}
		
		// StartState.OnEnter moves straight to walkState, so walking begins through its normal
		// OnEnter.
		fsm = new FSM<AvatarMotor, AvatarMessage>(this, new GlobalState(), new StartState());
	}
	
	public void FixedUpdate () {
		
		// While the avatar is disabled nothing advances: no movement, no jump timing and no
		// invulnerability countdown.
		if (!gameManager.avatarEnabled) {
			return;
		}

		fsm.Update();
	}
	
	/// <summary>
	/// Position changes first and is then corrected; CheckCollisions may also change position,
	/// velocity and isGrounded.
	/// </summary>
	private void Move (Vector3 displace) {
		thisTransform.position += displace;
		CheckCollisions();
	}
	
	/// <summary>
	/// Runs three passes in order: upward from step height to the head, horizontal rays, then the
	/// ground ray last. Running the ground ray last means isGrounded and hitInfo describe the final
	/// ground contact.
	/// </summary>
	private void CheckCollisions () {
		
		// step collisions
		
		Vector3 pos = thisTransform.position + Vector3.up * stepOffset;
		CheckAndAdjust(pos, Vector3.up, height - stepOffset, false);
		
		// horizontal collisions -- iterate over radius rays:

		float checkRadius = isGliding ? glideRadius : radius;
		for (int i = 0; i < radiusRays.Length; i++) {
			
			pos = thisTransform.position + Vector3.up * stepOffset;
			// If the step-height ray finds nothing, a second ray at head height catches overhangs
			// at the avatar's head height.
			if (!CheckAndAdjust(pos, radiusRays[i], checkRadius, true)) {
				pos = thisTransform.position + Vector3.up * height;
				CheckAndAdjust(pos, radiusRays[i], radius, true);
			}
		}
		
		// ground collisions:
		
		pos = thisTransform.position + Vector3.up * stepOffset;
		// With stepOffset 0.35, groundMargin 0.5 and groundGap 0.02, the ray starts 0.85 above the
		// feet and is 0.87 long. For ground 0.1 above the feet, the hit distance is 0.75 and the
		// push is 0.12. The avatar is lifted to 0.12, and the next line lowers it to 0.10, exactly
		// on the surface.
		isGrounded = CheckAndAdjust(pos + Vector3.up * groundMargin, -Vector3.up, stepOffset + groundMargin + groundGap, false);
		if (isGrounded) {
			thisTransform.position -= Vector3.up * groundGap;
			activePlatform = hitInfo.transform;
			// Records the position and rotation relative to the platform, for CheckPlatform on the
			// next step.
			activeGlobalPoint = thisTransform.position;
			activeLocalPoint = activePlatform.InverseTransformPoint(activeGlobalPoint);
			activeGlobalRotation = thisTransform.rotation;
			activeLocalRotation = Quaternion.Inverse(activePlatform.rotation) * activeGlobalRotation;
			// Only sent while descending, so a rising jump does not press the platform.
			if (goingDown) {
				activePlatform.SendMessage("PushDown", hitInfo, SendMessageOptions.DontRequireReceiver);
			}
		
		} else {
			activePlatform = null;
			platformVelocity = Vector3.zero;
		}
	}

	
	/// <summary>
	/// Casts one ray and, on a hit, first gives the collider its reaction. Touchable objects get
	/// TouchedAvatar. Other non-kinematic rigidbodies hit by sideways or upward rays get their
	/// velocity set: the avatar's horizontal velocity times pushFactor, or zero for an upward ray,
	/// where x and z are cleared. The method returns whether anything was hit.
	/// </summary>
	private bool CheckAndAdjust (Vector3 pos, Vector3 dir, float length, bool horizontal) {
		
		if (Physics.Raycast(pos, dir, out hitInfo, length, obstacles.value)) {
			
			GameObject hitObject = hitInfo.collider.gameObject;
			if (hitObject.tag == "Touchable") {
				hitObject.SendMessage("TouchedAvatar", hitInfo, SendMessageOptions.DontRequireReceiver);
			} else {
				if (hitInfo.rigidbody && !hitInfo.rigidbody.isKinematic && dir.y >= 0f) {
					Vector3 forward = Utils.ProjectOntoPlane(velocity, Vector3.up);
					if (dir.y > 0f) {
						forward.x = 0f;
						forward.z = 0f;
					}
					hitInfo.rigidbody.velocity = forward * pushFactor;
				}
			}
			
			// The avatar itself moves only for downward rays or for colliders without a
			// non-kinematic rigidbody. Dynamic bodies hit sideways or from below are pushed rather
			// than blocking.
			if (dir.y <= 0f || !hitInfo.rigidbody || hitInfo.rigidbody.isKinematic) {
				// The push is the part of the ray that lies inside the obstacle. With radius 0.4
				// and a hit at 0.3, the push is 0.1.
				float push = length - hitInfo.distance;
				if (dir.y < 0f) {
					thisTransform.position -= dir * push;
				} else {
					Vector3 normal = hitInfo.normal;
					// Sideways pushes use a flattened normal, so sloped walls do not lift or sink
					// the avatar.
					if (horizontal) {
						normal = Utils.ProjectOntoPlane(normal, Vector3.up);
						normal.Normalize();
					}
					thisTransform.position += normal * push;
				}
			
				// Velocity is run through Utils.ProjectOntoPlane with the hit normal, and only
				// when the avatar is moving along the ray direction. A landing therefore removes
				// downward speed, which is why the states capture the vertical speed before Move.
				if (Vector3.Dot(velocity, dir) > 0f) {
					velocity = Utils.ProjectOntoPlane(velocity, hitInfo.normal);
				}
			}
			 
			hitSomething = true;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// SpinState's version of Move.
	/// </summary>
	private void SpinMove (Vector3 displace) {
		thisTransform.position += displace;
		SpinCheckCollisions();
	}
	
	/// <summary>
	/// Like CheckCollisions, with these differences. The upward ray reaches only half the height,
	/// and the fallback horizontal ray sits a fixed 0.5 above the feet. The ground ray starts at
	/// step height with no margin, so it reaches only groundGap below the feet. No PushDown is
	/// sent.
	/// </summary>
	private void SpinCheckCollisions () {
		
		// step collisions
		
		Vector3 pos = thisTransform.position + Vector3.up * stepOffset;
		SpinCheckAndAdjust(pos, Vector3.up, height * 0.5f - stepOffset);
		
		// horizontal collisions -- iterate over radius rays:

		for (int i = 0; i < radiusRays.Length; i++) {
			
			pos = thisTransform.position + Vector3.up * stepOffset;

			if (!SpinCheckAndAdjust(pos, radiusRays[i], radius)) {
				pos = thisTransform.position + Vector3.up * 0.5f;
				SpinCheckAndAdjust(pos, radiusRays[i], radius);
			}
		}
		
		// ground collisions:
		
		bool saveHasHitSomething = hitSomething;
		pos = thisTransform.position + Vector3.up * stepOffset;
		isGrounded = SpinCheckAndAdjust(pos, -Vector3.up, stepOffset + groundGap);
		hitSomething = saveHasHitSomething;
		
		if (isGrounded) {
			thisTransform.position -= Vector3.up * groundGap;
			activePlatform = hitInfo.transform;
			activeGlobalPoint = thisTransform.position;
			activeLocalPoint = activePlatform.InverseTransformPoint(activeGlobalPoint);
			activeGlobalRotation = thisTransform.rotation;
			activeLocalRotation = Quaternion.Inverse(activePlatform.rotation) * activeGlobalRotation;
		} else {
			activePlatform = null;
			platformVelocity = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Unlike CheckAndAdjust, there is no Touchable check. The avatar is displaced only for
	/// downward rays or colliders without any rigidbody, the normal is never flattened, and every
	/// collider hit receives SpinHit with the current velocity.
	/// </summary>
	private bool SpinCheckAndAdjust (Vector3 pos, Vector3 dir, float length) {

		if (Physics.Raycast(pos, dir, out hitInfo, length, obstacles.value)) {
			
			if (hitInfo.rigidbody && !hitInfo.rigidbody.isKinematic && dir.y >= 0f) {
				Vector3 forward = Utils.ProjectOntoPlane(velocity, Vector3.up);
				if (dir.y > 0f) {
					forward.x = 0f;
					forward.z = 0f;
				}
				hitInfo.rigidbody.velocity = forward * pushFactor;
			}
            			
			if (dir.y <= 0f || !hitInfo.rigidbody) {
				float push = length - hitInfo.distance;
				if (dir.y < 0f) {
					thisTransform.position -= dir * push;
				} else {
					thisTransform.position += hitInfo.normal * push;
				}
			
				if (Vector3.Dot(velocity, dir) > 0f) {
					velocity = Utils.ProjectOntoPlane(velocity, hitInfo.normal);
				}
			}
			 
			hitInfo.collider.SendMessage("SpinHit", velocity, SendMessageOptions.DontRequireReceiver);
			
			hitSomething = true;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Moves the avatar along with whatever it stood on at the last grounded Move. It must run
	/// before Move, which overwrites activeGlobalPoint. platformVelocity is the displacement
	/// divided by deltaTime, and JumpState adds it to the take-off velocity.
	/// </summary>
	private void CheckPlatform () {
		
		if (activePlatform != null) {
			Vector3 newGlobalPoint = activePlatform.TransformPoint(activeLocalPoint);
			Vector3 moveDistance = (newGlobalPoint - activeGlobalPoint);
			platformVelocity = moveDistance / Time.deltaTime;
			// Upward platform motion is dropped here, so (0.1, 0.05, 0) becomes (0.1, 0, 0). The
			// ground ray in Move then lifts the avatar onto the rising surface. platformVelocity
			// keeps the vertical part.
			if (moveDistance.y > 0f) {
				moveDistance = new Vector3(moveDistance.x, 0f, moveDistance.z);	// limit platform motion to horizontal and downwards
			}
			thisTransform.position += moveDistance;
		
			Quaternion newGlobalRotation = activePlatform.rotation * activeLocalRotation;
			Quaternion rotationChange = newGlobalRotation * Quaternion.Inverse(activeGlobalRotation);
			// Only yaw is copied. eulerAngles.y lies in [0, 360), so a small turn the other way
			// shows up as something near 359, which Rotate applies as the same turn. Both facing
			// vectors are turned with the body.
			float yRotation = rotationChange.eulerAngles.y;
			if (yRotation != 0) {
				thisTransform.Rotate(0f, yRotation, 0f);
				Quaternion adjustment = Quaternion.Euler(0f, yRotation, 0f);
				currentDirection = adjustment * currentDirection;
				newDirection = adjustment * newDirection;
			}
		}
	}
	
	public void Punched (Collider collider) {
		// Sent without DontRequireReceiver, so Unity logs an error if the object has no Punched
		// method.
		collider.gameObject.SendMessage("Punched");
	}
	
	public void HitBy (Hit hit) {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.Hit, hit));
	}
	
	public void HitByNoJewels (Hit hit) {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.HitNoJewels, hit));
	}
	
	public void Died () {
		alive = false;
	}
	
	public bool IsAlive () {
		return alive;
	}

	public void TubeGrab (Tube tube) {
		Transform tubeTransform = tube.transform;
		tubeCenter = tubeTransform.position;
		// Keeps the whole avatar inside the tube. For a center at y 5, a tube height of 4 and an
		// avatar height of 1.2, tubeMax is 5.8 and tubeMin is 3.
		tubeMax = tubeCenter.y + tube.height * 0.5f - height;
		tubeMin = tubeCenter.y - tube.height * 0.5f;
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.Tube, null));		
	}
	
	public void TouchedVoid () {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.VoidFall, null));
	}
	
	public void TouchedDrown (float drownSpeed) {
		// Stored before posting, so DrownState reads the new value.
		this.drownSpeed = drownSpeed;
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.Drown, null));
	}
	
	public void PunchEnded () {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.PunchEnded, null));
	}
	
	public void KillJump () {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.KillJump, null));
	}
	
	public void DoSpin (SpinInfo spinInfo) {
		
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.Spin, spinInfo));
	}
	
	public void DoOnFire () {
		fsm.OnMessage(new AvatarMessage(AvatarMessageType.Fire, null));
	}
	
	/// <summary>
	/// Handles input edges, the invulnerability timer, and messages that matter in any state:
	/// damage, fall damage, spin, void, drowning and fire.
	/// </summary>
	private class GlobalState : State<AvatarMotor, AvatarMessage> {
		
		public override void Update () {
			// On a press, the hold timer starts at one step. It then grows by deltaTime for each
			// step the button stays down.
			if (owner.inputJump && !owner.oldInputJump) {
				owner.lastJumpTime = Time.time;
				owner.jumpDownTime = Time.deltaTime;
			}
			if (owner.inputJump && owner.oldInputJump) {
				owner.jumpDownTime += Time.deltaTime;
			}
			owner.oldInputJump = owner.inputJump;
			
			if (owner.inputPunch && !owner.oldInputPunch) {
				fsm.OnMessage(new AvatarMessage(AvatarMessageType.Punch, null));
			}
			owner.oldInputPunch = owner.inputPunch;
			
			// Clamped at exactly zero, because the hit checks below test invulnerableTime == 0f.
			if (owner.invulnerableTime > 0f) {
				owner.invulnerableTime -= Time.deltaTime;
				if (owner.invulnerableTime < 0f) {
					owner.invulnerableTime = 0f;
				}
			}
		}
		
		public override bool OnMessage (AvatarMessage message) {			
			
			// Damage is posted before the state change, while invulnerableTime is still zero;
			// HitState.OnEnter is what raises it.
			if (message.type == AvatarMessageType.Hit && owner.invulnerableTime == 0f) {
				owner.currentHit = (Hit) message.info;
				fsm.OnMessage(new AvatarMessage(AvatarMessageType.Damage, owner.currentHit.damage));
				fsm.GotoState(owner.hitState);
				return true;
			}
			
			if (message.type == AvatarMessageType.HitNoJewels && owner.invulnerableTime == 0f) {
				owner.currentHit = (Hit) message.info;
				owner.SendMessage("ReceivedDamageNoJewelsHit", owner.currentHit.damage);
				fsm.GotoState(owner.hitState);
				return true;
			}
			
			if (message.type == AvatarMessageType.Damage && owner.invulnerableTime == 0f) {
				int damage = (int) message.info;
				owner.SendMessage("ReceivedDamage", damage);
				return true;
			}
			
			if (message.type == AvatarMessageType.HitGround && !owner.isDrowning) {
				float prevVelocityY = (float) message.info;
				// Example with maxSafeFallSpeed -15 and fallSpeedExtraDamage -10, landing at -27.
				// Damage starts at 1 and the excess is -12. Adding 10 gives -2, still negative, so
				// damage becomes 2. Adding 10 again gives 8 and the loop stops. The loop ends only
				// when fallSpeedExtraDamage is negative.
				if (prevVelocityY < owner.maxSafeFallSpeed) {
					int damage = 1;
					prevVelocityY -= owner.maxSafeFallSpeed;
					while (prevVelocityY < 0f) {
						prevVelocityY -= owner.fallSpeedExtraDamage;
						if (prevVelocityY < 0f) {
							damage++;
						}
					}
					fsm.OnMessage(new AvatarMessage(AvatarMessageType.Damage, damage));
					owner.stunnedTime = owner.fallStunnedTime;
					fsm.GotoState(owner.stunnedState);
				}
				// Landings are consumed even when they cause no damage.
				return true;
			}
			
			if (message.type == AvatarMessageType.Spin) {
				owner.currentSpin = (SpinInfo) message.info;
				fsm.GotoState(owner.spinState);
				return true;
			}
			
			if (message.type == AvatarMessageType.VoidFall) {
				owner.SendMessage("ReceivedDamageNoJewels", 1000);
				owner.SendMessage("VoidFallDead");
				fsm.GotoState(owner.deathState);
				return true;
			}
			
			if (message.type == AvatarMessageType.Drown) {
				owner.SendMessage("ReceivedDamageNoJewels", 1000);
				owner.SendMessage("Drowning");
				// Setting this blocks the landing transitions and fall damage from then on.
				owner.isDrowning = true;
				fsm.GotoState(owner.drownState);
			}
			
			if (message.type == AvatarMessageType.Fire) {
				owner.SendMessage("ReceivedDamageNoJewels", 1000);
				owner.SendMessage("Burning");
				owner.isBurning = true;
				fsm.GotoState(owner.burnState);
			}

			return false;
		}
	}
	
	/// <summary>
	/// Exists only to pass on to walkState as soon as it is entered.
	/// </summary>
	private class StartState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			fsm.GotoState(owner.walkState);
		}
	}
	
	/// <summary>
	/// Waits a fixed time before going to nextState. Meanwhile it only follows the platform and
	/// sinks by a fixed -gravity times deltaTime, with no horizontal motion.
	/// </summary>
	private class DelayState : State<AvatarMotor,AvatarMessage> {
		private int eventId;
		private float delay;
		private State<AvatarMotor,AvatarMessage> nextState;
		
		public DelayState (float delay, State<AvatarMotor,AvatarMessage> nextState) {
			this.delay = delay;
			this.nextState = nextState;
		}
		
		public override void OnEnter () {
			eventId = fsm.GetTimer().ScheduleEvent(delay, new OnTimer(SwitchToNextState));
		}
		
		public override void Update () {
			owner.CheckPlatform();
			owner.Move(-owner.gravity * Vector3.up * Time.deltaTime);
		}
		
		public override void OnExit () {
			// Cancels the pending timer, so leaving early, for example on a hit, does not cause a
			// late switch.
			fsm.GetTimer().CancelEvent(eventId);
		}
		
		public void SwitchToNextState () {
			fsm.GotoState(nextState);
		}
	}
	
	/// <summary>
	/// Applies the reversal stored by WalkState, then returns to walking straight away. Update
	/// covers any step in which it stays active.
	/// </summary>
	private class SwitchDirectionState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.currentDirection = owner.newDirection;
			fsm.GotoState(owner.walkState);
		}
		
		public override void Update () {
			owner.CheckPlatform();
			owner.Move(-owner.gravity * Vector3.up * Time.deltaTime);
		}
	}
	
	private class WalkState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.canLook = true;
			owner.goingDown = true;
			owner.didSpin = false;
			owner.SendMessage("Walking");
		}
		
		public override void Update () {
			
			// After a glide, backward input is ignored until the stick returns to neutral or goes
			// forward. That also clears didGlide.
			if (owner.didGlide) {
				if (owner.rawInputDirection.z < 0f) {
					owner.inputDirection = Vector3.zero;
				} else {
					owner.didGlide = false;
				}
			}
			
			owner.CheckPlatform();
			
			float targetSpeed = owner.inputDirection.magnitude * owner.speed;
			if (owner.inputDirection != Vector3.zero) {
				// For unit vectors, a dot product below -0.5 means more than 120° apart. From
				// (0,0,1), input (0,0,-1) gives -1 and starts a 0.2 s pause before turning, but
				// only while the avatar is moving.
				if (Vector3.Dot(owner.inputDirection, owner.currentDirection) < -0.5f && owner.currentSpeed > 0f) {
					owner.newDirection = owner.inputDirection;
					fsm.GotoState(new DelayState(owner.switchDirectionDelay, owner.switchDirectionState));
					return;
				} else {
					owner.currentDirection = owner.inputDirection;
				}
			}
			
			// With speedDamping 6 and deltaTime 0.02, t is 0.12, so from rest toward 4.5 the first
			// step gives 0.54.
			owner.currentSpeed = Mathf.Lerp(owner.currentSpeed, targetSpeed, owner.speedDamping * Time.deltaTime);
			if (owner.currentSpeed <= owner.stopSpeed) {
				owner.currentSpeed = 0f;
			}
			
			owner.thisTransform.rotation = Quaternion.LookRotation(owner.currentDirection);			
		
			// Velocity is rebuilt each step with a small downward part, so the ground ray keeps
			// touching the floor on slopes and ledges.
			owner.velocity = owner.currentDirection * owner.currentSpeed;	
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.Move(owner.velocity * Time.deltaTime);
			
			if (!owner.isGrounded) {
				fsm.GotoState(owner.fallState);
			} else if (Time.time - owner.lastJumpTime < owner.jumpTimeMargin) {
				fsm.GotoState(owner.jumpState);
			}
		}
		
		public override void OnExit () {
			owner.canLook = false;
		}
		
		public override bool OnMessage (AvatarMessage message) {
			
			if (message.type == AvatarMessageType.Punch) {
				fsm.GotoState(owner.punchState);
				return true;
			}
			if (message.type == AvatarMessageType.KillJump) {
				owner.SendMessage("NoJumpSound");
				fsm.GotoState(owner.jumpState);
				// Set after the state change so the first JumpState.Update adds the extra impulse
				// whether or not jump is held.
				owner.jumpDownTime = owner.extraJumpImpulseTime;
				return true;
			}
		
			return false;
		}
	}
	
	/// <summary>
	/// Airborne without jump control. Gravity accumulates in velocity.y and horizontal velocity
	/// carries over.
	/// </summary>
	private class FallState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.goingDown = true;
			owner.SendMessage("Falling");
		}
		
		public override void Update () {
			
			// A jump press right after a spin turns the fall into a glide.
			if (owner.didSpin && Time.time - owner.lastJumpTime < owner.jumpTimeMargin) {
				owner.didGlide = true;
				fsm.GotoState(owner.glideState);
				return;
			}
			
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			// Captured before Move, because landing removes the downward speed that HitGround
			// needs for fall damage.
			float prevVelocityY = owner.velocity.y;
			
			owner.Move(owner.velocity * Time.deltaTime);
			if (owner.isGrounded && owner.currentHit == null && !owner.isDrowning) {
				fsm.GotoState(owner.walkState);
				fsm.OnMessage(new AvatarMessage(AvatarMessageType.HitGround, prevVelocityY));
			}
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.KillJump) {
				owner.SendMessage("NoJumpSound");
				fsm.GotoState(owner.jumpState);
				owner.jumpDownTime = owner.extraJumpImpulseTime;
				return true;
			}
			return false;
		}
	}
	
	private class JumpState : State<AvatarMotor,AvatarMessage> {

		private Vector3 jumpStart;
		private float maxHeight, minHeight;
		private float fallSpeed;

		/// <summary>
		/// Takes the platform's velocity, vertical part included. speedOnJump caps horizontal air
		/// speed: 4.5 when walking at full speed, or jumpControlMinSpeed 1 when standing.
		/// </summary>
		public override void OnEnter () {
			
			owner.velocity.y = owner.jumpImpulse;
			owner.velocity += owner.platformVelocity;
			owner.speedOnJump = new Vector3(owner.velocity.x, 0f, owner.velocity.z).magnitude;
			owner.speedOnJump = Mathf.Max(owner.speedOnJump, owner.jumpControlMinSpeed);
			owner.jumpDirection = owner.currentDirection;
			owner.jumpedExtra = false;
			owner.didDoubleJump = false;
			owner.didGlide = false;
			owner.jumpReleased = false;
			
			jumpStart = owner.thisTransform.position;
			owner.goingDown = false;
			maxHeight = 0f;
			minHeight = 0f;
			
			owner.SendMessage("Jumping");
		}
		
		public override void Update () {
			
			if (!owner.inputJump) {
				owner.jumpReleased = true;
			}
			
			// Fires once per jump. It also raises the horizontal cap, for example 4.5 × 1.2 = 5.4.
			if (!owner.jumpedExtra && owner.jumpDownTime >= owner.extraJumpImpulseTime) {
				owner.velocity.y += owner.extraJumpImpulse;
				owner.speedOnJump *= owner.extraJumpSpeedFactor;
				owner.jumpedExtra = true;
			}
			
			// A double jump needs the button released and pressed again. Clearing jumpReleased
			// means gliding needs one more release and press after that.
			if (!owner.didDoubleJump && owner.inputJump && owner.jumpReleased && Mathf.Abs(owner.velocity.y) <= owner.maxSpeedForDoubleJump) {
				owner.velocity.y = owner.doubleJumpImpulse;
				owner.didDoubleJump = true;
				owner.jumpReleased = false;
				owner.SendMessage("DoubleJump");
			}
			
			if (owner.didDoubleJump && !owner.didGlide && owner.inputJump && owner.jumpReleased) {
				owner.didGlide = true;
				fsm.GotoState(owner.glideState);
				return;
			}
			
			Vector3 controlForce = Vector3.zero;
			if (owner.inputDirection != Vector3.zero) {
				
				Vector3 forward = owner.jumpDirection;
				// Forward rotated 90° in the XZ plane: (0,0,1) gives side (1,0,0). Input along
				// side is scaled by jumpControlSides, and input along forward by the forward or
				// backward factor depending on the sign of sense.
				Vector3 side = new Vector3(forward.z, 0f, -forward.x);
				float sense = Vector3.Dot(owner.inputDirection, owner.jumpDirection);
				
				controlForce = Vector3.Project(owner.inputDirection, side) * owner.jumpControlSides;
				if (sense > 0f) {
					controlForce += Vector3.Project(owner.inputDirection, forward) * owner.jumpControlForward;
				} else {
					controlForce += Vector3.Project(owner.inputDirection, forward) * owner.jumpControlBackward;
				}
				
				// Input nearly perpendicular to the take-off direction turns the avatar to face
				// it.
				if (Mathf.Abs(sense) < 0.1f) {
					owner.currentDirection = owner.inputDirection;
					owner.thisTransform.rotation = Quaternion.LookRotation(owner.currentDirection);
				}

			} else {
				// Only currentSpeed is cleared; horizontal velocity keeps its value.
				owner.currentSpeed = 0f;
			}
			
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.velocity += controlForce * Time.deltaTime;
			
			Vector3 horizontalVelocity = new Vector3(owner.velocity.x, 0f, owner.velocity.z);
			// Keeps direction but limits magnitude. (6, y, 0) with a cap of 5.4 becomes (5.4, y,
			// 0).
			if (horizontalVelocity.magnitude > owner.speedOnJump) {
				horizontalVelocity = horizontalVelocity.normalized * owner.speedOnJump;
				owner.velocity = new Vector3(horizontalVelocity.x, owner.velocity.y, horizontalVelocity.z);
			}
			
			// Read before Move for the same reason as in FallState. Once the avatar stops rising,
			// goingDown allows PushDown on landing.
			fallSpeed = owner.velocity.y;
			if (fallSpeed <= 0f) {
				owner.goingDown = true;
			}
			
			owner.Move(owner.velocity * Time.deltaTime);
			
			float height = owner.thisTransform.position.y - jumpStart.y;
			maxHeight = Mathf.Max(maxHeight, height);
			minHeight = Mathf.Min(minHeight, height);
			
			if (owner.isGrounded && owner.currentHit == null && !owner.isDrowning) {
				fsm.GotoState(owner.walkState);
				fsm.OnMessage(new AvatarMessage(AvatarMessageType.HitGround, fallSpeed));
			}
		}
		
		public override void OnExit () {
			Vector3 distance = owner.thisTransform.position - jumpStart;
			distance.y = 0f;
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Tube) {
				fsm.GotoState(owner.climbState);
				return true;
			}
			if (message.type == AvatarMessageType.Punch) {
				fsm.GotoState(owner.punchState);
				return true;
			}
			if (message.type == AvatarMessageType.KillJump) {
				owner.SendMessage("NoJumpSound");
				fsm.GotoState(owner.jumpState);
				owner.jumpDownTime = owner.extraJumpImpulseTime;
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Flies forward at glideSpeed along the pitched transform, with a constant sink rate. The
	/// glide lasts while jump is held.
	/// </summary>
	private class GlideState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.pitch = 0f;
			owner.roll = 0f;
			owner.currentSpeed = owner.glideSpeed;
			owner.hitSomething = false;
			owner.isGliding = true;
			owner.didSpin = false;
			owner.SendMessage("Gliding");
		}
		
		public override void Update () {
			
			// pitch
			
			owner.pitch = Mathf.Lerp(owner.pitch, -owner.maxPitch * 0.5f, owner.pitchResetDamping * Time.deltaTime);
			float pitchChange = owner.rawInputDirection.z * owner.pitchFactor * Time.deltaTime;
			owner.pitch += Mathf.Min(pitchChange, 0f);
			owner.pitch = Mathf.Clamp(owner.pitch, -owner.maxPitch, -owner.maxPitch * 0.25f);
			owner.pitchTransform.localRotation = Quaternion.Euler(owner.pitch, 0f, 0f);
			
			// roll:
			
			owner.roll = Mathf.Lerp(owner.roll, 0f, owner.rollResetDamping * Time.deltaTime);
			// Roll relaxes toward zero, opposite to the x input, and is clamped to ±maxRoll.
			float rollChange = -owner.rawInputDirection.x * owner.rollFactor * Time.deltaTime;
			owner.roll += rollChange;
			owner.roll = Mathf.Clamp(owner.roll, -owner.maxRoll, owner.maxRoll);
			owner.rollTransform.localRotation = Quaternion.Euler(0f, 0f, owner.roll);
			
			// rotation:
			
			owner.thisTransform.Rotate(Vector3.up, owner.rawInputDirection.x * owner.glideTurnFactor * Time.deltaTime);
			owner.currentDirection = owner.thisTransform.TransformDirection(Vector3.forward);
			
			// movement:
			
			owner.velocity = owner.pitchTransform.TransformDirection(Vector3.forward) * owner.currentSpeed;
			owner.velocity.y -= owner.glideDropFactor;
			float prevVelocityY = owner.velocity.y;
			owner.Move(owner.velocity * Time.deltaTime);
			
			// Releasing jump ends the glide in a fall. Landing goes to walking with didGlide still
			// set.
			if (!owner.inputJump) {
				fsm.GotoState(owner.fallState);				
			} else if (owner.isGrounded && owner.currentHit == null && !owner.isDrowning) {
				fsm.GotoState(owner.walkState);
				fsm.OnMessage(new AvatarMessage(AvatarMessageType.HitGround, prevVelocityY));
			}
		}
		
		public override void OnExit () {
			// Puts the visual pitch and roll back to neutral and returns the collision radius to
			// normal.
			owner.pitchTransform.localRotation = Quaternion.identity;
			owner.rollTransform.localRotation = Quaternion.identity;
			owner.isGliding = false;
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Tube) {
				fsm.GotoState(owner.climbState);
				return true;
			}
			return false;
		}
	}
	
	/// <summary>
	/// Keeps the current horizontal velocity under gravity while the punch zones are armed. It
	/// leaves only on PunchEnded.
	/// </summary>
	private class PunchState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			
			owner.SendMessage("Punching");
			foreach (PunchZone punchZone in owner.punchZones) {
				punchZone.canPunch = true;
			}
		}
		
		public override void Update () {
			owner.CheckPlatform();
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.Move(owner.velocity * Time.deltaTime);
		}
		
		public override void OnExit () {
			foreach (PunchZone punchZone in owner.punchZones) {
				punchZone.canPunch = false;
			}
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if(message.type == AvatarMessageType.PunchEnded) {
				fsm.GotoState(owner.fallState);
				return true;
			}
			return false;
		}
	}
		
	private class SpinState : State<AvatarMotor,AvatarMessage> {
		private int eventId;
		
		public override void OnEnter () {
			// The timer ends the spin after currentSpin.time by going to fallState. OnExit cancels
			// it if the spin ends some other way.
			eventId = fsm.GetTimer().ScheduleEvent(owner.currentSpin.time, new OnTimer(EndSpin));
			owner.hitSomething = false;
			owner.currentSpeed = owner.currentSpin.speed;
			
			Vector3 spinAxis = owner.currentSpin.axis;
			// The axis is flipped to match the current motion. With axis (1,0,0) and velocity
			// (-2,0,0) the dot product is -2, so the spin runs along (-1,0,0).
			if (Vector3.Dot(owner.velocity, spinAxis) < 0f) {
				spinAxis = -spinAxis;
			}
			owner.velocity = spinAxis * owner.currentSpeed;
			
			owner.currentDirection = Utils.ProjectOntoPlane(spinAxis, Vector3.up);
			owner.thisTransform.rotation = Quaternion.LookRotation(owner.currentDirection);
			// Lets FallState turn a later jump press into a glide.
			owner.didSpin = true;
			
			owner.SendMessage("Spinning");
		}

		public override void Update () {
			// No gravity is applied, so the spin travels in a straight line at constant speed
			// until a collision changes velocity.
			owner.SpinMove(owner.velocity * Time.deltaTime);
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Tube) {
				fsm.GotoState(owner.climbState);
				return true;
			}
			return false;
		}
		
		public override void OnExit () {
			
			fsm.GetTimer().CancelEvent(eventId);
			// Keeps the spin heading and speed for the state that follows.
			if (owner.velocity != Vector3.zero) {
				owner.currentDirection = Utils.ProjectOntoPlane(owner.velocity, Vector3.up);
				owner.currentDirection.Normalize();
			}
			
			owner.currentSpeed = owner.velocity.magnitude;
		}
		
		private void EndSpin () {
			fsm.GotoState(owner.fallState);
		}
		
	}
	
	private class ClimbState : State<AvatarMotor,AvatarMessage> {
		private bool fallExit;
		private bool canGoDown;
		
		/// <summary>
		/// Snaps to the tube center at no higher than tubeMax, moved tubeOffset back along the
		/// facing so the avatar faces the tube axis. canGoDown stays false until z input is zero or
		/// positive, so a held down input does not slide the avatar straight off.
		/// </summary>
		public override void OnEnter () {
			fallExit = false;
			canGoDown = false;
			
			float height = owner.thisTransform.position.y;
			height = Mathf.Min(height, owner.tubeMax);
			owner.thisTransform.position = new Vector3(owner.tubeCenter.x, height, owner.tubeCenter.z) - owner.currentDirection * owner.tubeOffset;
			
			owner.velocity = Vector3.zero;
			owner.currentSpeed = 0f;
			
			owner.SendMessage("Grab");
		}
		
		public override void Update () {
			// Turns around the tube. The sign is opposite to the glide steering.
			owner.thisTransform.Rotate(Vector3.up, -owner.rawInputDirection.x * owner.climbTurnFactor * Time.deltaTime);
			owner.currentDirection = owner.thisTransform.TransformDirection(Vector3.forward);
			
			float climb = owner.rawInputDirection.z;
			if (climb >= 0f) {
				canGoDown = true;
			}
			if (climb > 0f) {
				owner.SendMessage("Climb");
			} else {
				owner.SendMessage("Grab");
			}
			
			float height = owner.thisTransform.position.y;
			if (climb > 0f) {
				height += climb * owner.climbUpSpeed * Time.deltaTime;
				if (height >= owner.tubeMax) {
					height = owner.tubeMax;
				}
			} else if (climb < 0f && canGoDown) {
				height += climb * owner.climbDownSpeed * Time.deltaTime;
				// Going below the bottom drops the avatar. fallExit makes OnExit skip the jump-off
				// push.
				if (height <= owner.tubeMin) {
					fallExit = true;
					fsm.GotoState(owner.fallState);
					return;
				}
			}
			
			owner.thisTransform.position = new Vector3(owner.tubeCenter.x, height, owner.tubeCenter.z) - owner.currentDirection * owner.tubeOffset;

			// Time.time does not change within a physics step, so this matches only in the step
			// whose press GlobalState recorded.
			if (Time.time == owner.lastJumpTime) {
				fsm.GotoState(owner.jumpState);
				return;
			}
		}
		
		public override void OnExit () {
			if (fallExit) {
				return;
			}
			// On every exit other than the bottom drop, the avatar turns away from the tube and
			// gets climbToJumpSpeed horizontally. JumpState then replaces only the vertical part.
			owner.thisTransform.Rotate(Vector3.up, 180f);
			owner.currentDirection = owner.thisTransform.TransformDirection(Vector3.forward);
			owner.velocity = owner.currentDirection * owner.climbToJumpSpeed;
		}
	}
	
	private class HitState : State<AvatarMotor,AvatarMessage> {
		private int eventId;
		
		public override void OnEnter () {
			// The knockback lasts currentHit.impulseTime, and invulnerability lasts
			// hitInvulnerableTime, counted down by GlobalState.
			eventId = fsm.GetTimer().ScheduleEvent(owner.currentHit.impulseTime, new OnTimer(EndHit));
			owner.velocity = owner.currentHit.hitImpulse;
			owner.currentSpeed = owner.velocity.magnitude;
			owner.invulnerableTime = owner.hitInvulnerableTime;
			if (owner.alive) {
				owner.avatarLighting.Flash(owner.hitInvulnerableTime, owner.invulnerableFlashTime);
			}
			owner.wasHit = true;
			owner.SendMessage("Hit");
		}
		
		/// <summary>
		/// Ballistic flight under gravity. currentSpeed follows the full velocity magnitude.
		/// </summary>
		public override void Update () {
			owner.CheckPlatform();
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.Move(owner.velocity * Time.deltaTime);
			owner.currentSpeed = owner.velocity.magnitude;
		}
		
		public override void OnExit () {
			owner.wasHit = false;
			fsm.GetTimer().CancelEvent(eventId);
			// Clearing the hit lets the next state's landing checks succeed.
			owner.currentHit = null;
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Hit) {
				return true;
			}
			if (message.type == AvatarMessageType.Spin) {
				return true;
			}
			return false;
		}
		
		private void EndHit () {
			// A stun takes priority. StunnedState checks alive again when it ends.
			if (owner.currentHit.stunnedTime > 0f) {
				owner.stunnedTime = owner.currentHit.stunnedTime;
				fsm.GotoState(owner.stunnedState);
			} else if (owner.alive) {
				fsm.GotoState(owner.fallState);
			} else {
				owner.SendMessage("HitDead");
				fsm.GotoState(owner.deathState);
			}
		}
	}
	
	/// <summary>
	/// Holds the avatar in place horizontally for stunnedTime while it still falls under gravity,
	/// then falls on, or dies if alive is false.
	/// </summary>
	private class StunnedState : State<AvatarMotor,AvatarMessage> {
		private int eventId;
		
		public override void OnEnter () {
			owner.velocity.x = 0f;
			owner.velocity.z = 0f;
			owner.currentSpeed = 0f;
			eventId = fsm.GetTimer().ScheduleEvent(owner.stunnedTime, new OnTimer(EndStun));
			owner.SendMessage("Stunned");
		}
		
		public override void Update () {
			owner.CheckPlatform();
			owner.velocity.x = 0f;
			owner.velocity.z = 0f;
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.Move(owner.velocity * Time.deltaTime);
		}
		
		public override void OnExit () {
			fsm.GetTimer().CancelEvent(eventId);
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Hit) {
				return true;
			}
			if (message.type == AvatarMessageType.Spin) {
				return true;
			}
			return false;
		}
		
		private void EndStun () {
			if (owner.alive) {
				fsm.GotoState(owner.fallState);
			} else {
				owner.SendMessage("HitDead");
				fsm.GotoState(owner.deathState);
			}
		}
	}	
	
	/// <summary>
	/// Has no transition of its own. It stops horizontal motion and keeps applying gravity and
	/// platform motion.
	/// </summary>
	private class DeathState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.velocity.x = 0f;
			owner.velocity.z = 0f;
			owner.currentSpeed = 0f;
		}
		
		public override void Update () {
			owner.CheckPlatform();
			owner.velocity.x = 0f;
			owner.velocity.z = 0f;
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			owner.Move(owner.velocity * Time.deltaTime);
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Hit) {
				return true;
			}
			if (message.type == AvatarMessageType.Spin) {
				return true;
			}
			if (message.type == AvatarMessageType.VoidFall) {
				return true;
			}
			if (message.type == AvatarMessageType.Drown) {
				return true;
			}
			return false;
		}
	}
	
	private class DrownState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
			owner.velocity.x = 0f;
			owner.velocity.z = 0f;
			owner.currentSpeed = 0f;
		}
		
		/// <summary>
		/// Moves the transform directly at a constant vertical drownSpeed, with no collision
		/// checks. A value of -1 sinks 0.02 per 0.02 s step.
		/// </summary>
		public override void Update () {
			owner.velocity.y = owner.drownSpeed;
			owner.thisTransform.position += owner.velocity * Time.deltaTime;
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Hit) {
				return true;
			}
			if (message.type == AvatarMessageType.Spin) {
				return true;
			}
			if (message.type == AvatarMessageType.Drown) {
				return true;
			}
			return false;
		}
	}
	
	private class BurnState : State<AvatarMotor,AvatarMessage> {
		
		public override void OnEnter () {
		}
		
		/// <summary>
		/// Falls under gravity with collisions, and horizontal motion stops once the avatar is
		/// grounded.
		/// </summary>
		public override void Update () {
			
			owner.velocity.y -= owner.gravity * Time.deltaTime;
			float prevVelocityY = owner.velocity.y;
			
			owner.Move(owner.velocity * Time.deltaTime);
			if (owner.isGrounded) {
				owner.velocity.x = 0f;
				owner.velocity.z = 0f;
			}
		}
		
		public override bool OnMessage (AvatarMessage message) {
			if (message.type == AvatarMessageType.Hit) {
				return true;
			}
			if (message.type == AvatarMessageType.Spin) {
				return true;
			}
			if (message.type == AvatarMessageType.Drown) {
				return true;
			}
			if (message.type == AvatarMessageType.Fire) {
				return true;
			}
			return false;
		}
	}
}
