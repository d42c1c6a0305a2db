/*
 * Drives a third-person camera that follows the avatar and also turns player input into
 * camera-relative movement for the avatar's motor. Update reads input from the game manager. It
 * toggles a manual camera mode by pushing or popping hint sets, and it counts the time since input
 * to decide when the camera may swing back behind the avatar. FixedUpdate then, in order, samples
 * the avatar heading, feeds the motor, moves the camera with springs and obstacle and occlusion
 * checks, optionally springs it behind the avatar, and finally aims it. Both movement steps
 * integrate one shared velocity, and the aim uses its own spring-driven target point.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarCamera : MonoBehaviour {
	public CameraHints cameraHints;
	public CameraHints cameraControlHints;
	public float referenceLimitAngle;
	public LayerMask cameraObstacles;
	public LayerMask cameraOccluders;
	public LayerMask groundSlope;

	/// <summary>
	/// Unit directions built in Start; each is cast radius long from a camera position to push that
	/// position off obstacles.
	/// </summary>
	private Vector3[] radiusRays;
	/// <summary>
	/// Four offsets, one radius to the right, left, up and down, around the look point; occlusion
	/// lines are cast from them.
	/// </summary>
	private Vector3[] occlusionPoints;

	private GameObject avatar;
	private Transform avatarTransform;
	private AvatarMotor avatarMotor;
	private Transform thisTransform;
	private GameManager gameManager;
	
	/// <summary>
	/// Rotation that movement input is expressed in; it trails the camera rotation, so the input
	/// direction does not snap when the camera turns.
	/// </summary>
	private Quaternion inputReference;
	/// <summary>
	/// Equals sin(referenceLimitAngle); a forward input component below it counts as backward
	/// input.
	/// </summary>
	private float referenceLimitAngleCos;
	
	private float vertical;
	private float horizontal;
	private float cameraVertical;
	private float cameraHorizontal;
	private bool jump;
	private bool spin;
	private bool punch;

	/// <summary>
	/// Seconds since the last camera input; once it reaches currentHints.delay, the automatic swing
	/// behind the avatar runs, and movement input holds it at the delay.
	/// </summary>
	private float noInputTime;
	/// <summary>
	/// Camera offset from the look point as (distance, azimuth, elevation), with angles in degrees;
	/// it is kept between steps so manual mode keeps its own angles.
	/// </summary>
	private Vector3 idealSpherical;
	/// <summary>
	/// Camera velocity, integrated by both UpdateCamera and GetBehindAvatar within the same
	/// FixedUpdate.
	/// </summary>
	private Vector3 velocity;
	private float distanceDamping;
	private float altitudeDamping;
	private float behindDamping;
	private Vector3 vectDistanceSpring;
	private Vector3 vectDistanceDamping;
	private Vector3 vectAltitudeSpring;
	private Vector3 vectAltitudeDamping;
	
	/// <summary>
	/// Point the camera aims at, before the targetFromFeet lift; it moves toward the avatar on its
	/// own spring.
	/// </summary>
	private Vector3 target;
	private Vector3 targetVelocity;
	private float lookAtDamping;

	private float azimuthSpeed;
	private float elevationSpeed;

	private float occlusionTime;
	
	/// <summary>
	/// Hints in actual use: distance, azimuth and altitude ease toward cameraHints every frame,
	/// while the other settings are copied when the hints change.
	/// </summary>
	private CameraHints currentHints;
	private Stack<CameraHints> savedCameraHints;
	
	private bool cameraOn;

	private float currentInputReferenceDamping;

	private AvatarLighting avatarLighting;
	/// <summary>
	/// Cleared when leaving manual mode, so a camera stick that is still held does not restart the
	/// delay until it is released.
	/// </summary>
	private bool enableDelayReset;

	/// <summary>
	/// True while the previous Update saw movement input.
	/// </summary>
	private bool hadInput;
	private float oldAvatarAzimuth;
	private float newAvatarAzimuth;
	
	public float hintsDamping = 2f;
	public float distanceSpring = 100f;
	public float altitudeSpring = 10f;
	public float alphaDistance = 1.2f;
	public bool enableBehind = true;

	public float inputReferenceDamping = 40f;
	public float backwardInputReferenceDamping = 4f;
	public float inputReferenceDampingDamping = 1f;

	public float absoluteAzimuthDamping = 5f;
	public float axisAzimuthDamping = 5f;

	public float lookAtSpring = 20f;
	public float vertLookAtSpeedLimit = -8f;

	public float azimuthDrive = 2000f;
	public float azimuthDamping = 20f;
	public float elevationDrive = 2000f;
	public float elevationDamping = 20f;
	
	public float maxElevation = 60f;
	public float minElevation = -45f;
	
	public float targetFromFeet = 1f;

	public float leadFactor = 0.5f;
	public float maxLeadAngle = 15f;
	
	public int radiusRaysCount = 8;
	public float radius = 0.35f;
	public float visibilitySteps = 10f;
	public float maxOcclusionTime = 0.6f;

	// awake
	public void Awake() {
		// Looks up the avatar and the level manager by name, so both objects must exist when this
		// camera wakes.
		avatar = GameObject.Find ("Avatar");
		avatarTransform = avatar.transform;
		avatarMotor = avatar.GetComponent<AvatarMotor>();
		avatarLighting = avatar.GetComponent<AvatarLighting>();
		thisTransform = transform;
		
		GameObject lm = GameObject.Find ("__LevelManager");
		LevelManager levelManagerScript = lm.GetComponent<LevelManager>();
		gameManager = levelManagerScript.GetGameManager();
		
		// Replaces any inspector value with the level's hints before Start copies them.
		cameraHints = levelManagerScript.cameraHints;
		
		camera.clearFlags = levelManagerScript.clearFlags;
		camera.backgroundColor = levelManagerScript.backgroundColor;
	}

	// start
	public void Start() {
		savedCameraHints = new Stack<CameraHints>();
		
		// Copies the hints field by field, so easing currentHints never changes the shared
		// cameraHints object.
		currentHints = new CameraHints();
		currentHints.mode = cameraHints.mode;
		currentHints.distance = cameraHints.distance;
		currentHints.azimuth = cameraHints.azimuth;
		currentHints.altitude = cameraHints.altitude;
		currentHints.spring = cameraHints.spring;
		currentHints.delay = cameraHints.delay;
		currentHints.enableCameraControl = cameraHints.enableCameraControl;
		currentHints.enableSlopeAdjust = cameraHints.enableSlopeAdjust;
		currentHints.axis = cameraHints.axis;
		
		vertical = 0f;
		horizontal = 0f;
		cameraVertical = 0f;
		cameraHorizontal = 0f;
		cameraOn = false;
		azimuthSpeed = 0f;
		elevationSpeed = 0f;
				
		currentInputReferenceDamping = inputReferenceDamping;
		
		idealSpherical = GetIdealSphericalPosition();
		
		// Places the camera directly at its ideal offset from a point targetFromFeet above the
		// avatar's feet, so the first frames start without spring travel.
		thisTransform.position = avatarTransform.position + Vector3.up * targetFromFeet + Utils.SphericalToCartesian(idealSpherical);
		target = avatarTransform.position;
	
		// Each damping is the square root of its spring times a factor above 2, which makes the
		// springs over-damped: distanceSpring 100 gives a damping of 25, and altitudeSpring 10
		// gives about 9.5.
		distanceDamping = Mathf.Sqrt(distanceSpring) * 2.5f;
		altitudeDamping = Mathf.Sqrt(altitudeSpring) * 3.0f;
		behindDamping = Mathf.Sqrt(cameraHints.spring) * 2.5f;

		// The distance spring acts only on x and z and the altitude spring only on y, so
		// horizontal and vertical lag differ.
		vectDistanceSpring = new Vector3(distanceSpring, 0f, distanceSpring);
		vectDistanceDamping = new Vector3(distanceDamping, 0f, distanceDamping);

		vectAltitudeSpring = new Vector3(0f, altitudeSpring, 0f);
		vectAltitudeDamping = new Vector3(0f, altitudeDamping, 0f);

		lookAtDamping = Mathf.Sqrt(lookAtSpring) * 2.5f;
		
		velocity = Vector3.zero;
		targetVelocity = Vector3.zero;
				
		// pre-compute a ring of rays distributed around a sphere
		radiusRays = new Vector3[radiusRaysCount * 2 - 2];
		
		// first create a ring of rays along the xz plane
		float angle = 0f;
		// The angle step is one full turn divided by the ray count, so 8 rays give 45 degrees; the
		// array holds count + 2*(count/2 - 1) rays, which for 8 is 8 + 3 + 3 = 14.
		float delta = 2f * Mathf.PI / radiusRaysCount;
		for(int i = 0; i < radiusRaysCount; i++) {
			radiusRays[i] = new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle));
			angle += delta;
		}
		
		// add a ring of rays from top to bottom (avoiding already existing rays)
		angle = delta; // skip first ray
		// Later rays are appended after the first ring, and each of the two loops below adds
		// count/2 - 1 rays.
		int count = radiusRaysCount;
		for(int i = 1; i < radiusRaysCount / 2; i++) {
			radiusRays[count] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
			count++;
			angle += delta;
		}
		
		// add a ring of rays from side to side (avoiding already existing rays)
		angle += delta; // skip first ray
		for(int i = 1; i < radiusRaysCount / 2; i++) {
			radiusRays[count] = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
			count++;
			angle += delta;
		}
				
		// precompute a number of occlusion points
		occlusionPoints = new Vector3[4];
		// These offsets are in camera space; their callers rotate them with the camera transform.
		occlusionPoints[0] = Vector3.right * radius;
		occlusionPoints[1] = -Vector3.right * radius;
		occlusionPoints[2] = Vector3.up * radius;
		occlusionPoints[3] = -Vector3.up * radius;
	
		occlusionTime = 0f;
		
		// cos(90 - a) equals sin(a), so a referenceLimitAngle of 30 gives a limit of 0.5.
		referenceLimitAngleCos = Mathf.Cos((90f - referenceLimitAngle) * Mathf.Deg2Rad);
		
		// Aims the camera before the input reference is captured, so movement input starts aligned
		// with the initial view.
		DoLookAt();
		
		inputReference = thisTransform.rotation;
		enableDelayReset = true;
	}

	// push hints
	public void PushHints(CameraHints cameraHints) {
		// Saves the target hints rather than the eased currentHints, so popping returns to the
		// same target.
		savedCameraHints.Push(this.cameraHints);
		SetNewCameraHints(cameraHints);
	}
	
	// pop hints
	public void PopHints() {
		// An empty stack leaves the hints unchanged.
		if(savedCameraHints.Count != 0) {
			SetNewCameraHints(savedCameraHints.Pop());
		}
	}

	// set new camera hints
	private void SetNewCameraHints(CameraHints cameraHints) {
		// Non-geometric settings switch at once, and behindDamping is recomputed from the new
		// spring with the same 2.5 factor used in Start.
		this.cameraHints = cameraHints;
		
		currentHints.spring = cameraHints.spring;
		behindDamping = Mathf.Sqrt(currentHints.spring) * 2.5f;
		
		currentHints.delay = cameraHints.delay;
		currentHints.mode = cameraHints.mode;

		currentHints.enableCameraControl = cameraHints.enableCameraControl;
		currentHints.enableSlopeAdjust = cameraHints.enableSlopeAdjust;
		currentHints.axis = cameraHints.axis;
		
		// Distance, azimuth and altitude start from the camera's present offset and then ease
		// toward the new hints in Update, so a change of hints does not make the camera jump.
		Vector3 currentVector = avatarTransform.position + Vector3.up * targetFromFeet;
		Vector3 currentRelative = thisTransform.position - currentVector;
		Vector3 currentSpherical = Utils.CartesianToSpherical(currentRelative);
		
		currentHints.distance = currentSpherical.x;
		currentHints.azimuth = currentSpherical.y;
		currentHints.altitude = currentSpherical.z;

		// In relative mode the azimuth is stored relative to the avatar's heading, matching how
		// GetIdealSphericalPosition adds the heading back.
		if(currentHints.mode == CameraHints.Mode.Relative) {
			Vector3 forward = avatarTransform.TransformDirection(Vector3.forward);
			float avatarAzimuth = Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
			currentHints.azimuth = Utils.SubstractAngles(currentHints.azimuth, avatarAzimuth);
		}
		
		// Starting the timer at the delay lets the swing behind the avatar run on the next step.
		noInputTime = currentHints.delay;
	}

	// update
	public void Update() {
		// Nothing is read or timed while the avatar is disabled, so the timers pause.
		if(gameManager.avatarEnabled == false) {
			return;
		}
		
		bool cameraToggle = gameManager.inputCameraToggle;
		// Toggling on pushes the control hints and toggling off pops them, so on and off must
		// alternate to keep the stack balanced.
		if(cameraToggle) {
			if(cameraOn) {
				cameraOn = false;
				PopHints();
				noInputTime = currentHints.delay;
				enableDelayReset = false;
			} else {
				cameraOn = true;
				PushHints(cameraControlHints);
				noInputTime = currentHints.delay;
			}			
		}
		
		// In automatic mode, movement and action inputs pass through; in manual mode they are
		// zeroed, so the avatar stands still while the camera is steered.
		if(!cameraOn) {
			cameraVertical = 0f;
			cameraHorizontal = gameManager.inputCameraHorizontal; // used by ghost race

			jump = gameManager.inputJump;
			spin = gameManager.inputSpin;
			punch = gameManager.inputPunch;
			vertical = gameManager.inputVertical;
			horizontal = gameManager.inputHorizontal;
		} else {
			vertical = 0f;
			horizontal = 0f;
			jump = false;
			spin = false;
			punch = false;
			
			if(cameraOn) {
				cameraVertical = gameManager.inputCameraVertical;
				cameraHorizontal = gameManager.inputCameraHorizontal;
			} else {
				cameraVertical = 0f;
				cameraHorizontal = 0f;
			}
		}

		if(cameraHorizontal == 0 && cameraVertical == 0) {
			enableDelayReset = true;
		}
		
		// Camera input restarts the delay; without it, the timer counts up by the frame time.
		if(enableDelayReset && (cameraHorizontal != 0 || cameraVertical != 0)) {
			noInputTime = 0f;
		} else {
			noInputTime += Time.deltaTime;
		}

		// When movement stops and camera control is allowed, the delay restarts, so the camera
		// waits before swinging behind an avatar that is standing still.
		if(hadInput && vertical == 0f && horizontal == 0f) {
			if(currentHints.enableCameraControl) {
				noInputTime = 0f;
			}
			hadInput = false;
		}

		// Any movement holds the timer at the delay, which keeps the behind-avatar follow active
		// while moving.
		if(vertical != 0f || horizontal != 0f) {
			noInputTime = currentHints.delay;
			hadInput = true;
		}
		
	    gameManager.avatarViewEnabled = avatarMotor.canLook;
		gameManager.avatarViewOn = cameraOn;
		gameManager.rotateCameraEnabled = currentHints.enableCameraControl;

		// This is an exponential ease: with hintsDamping 2 and a 0.02 s frame, each value closes
		// 4% of its remaining gap, and LerpAngle takes the short way across the 360-degree wrap.
		currentHints.distance = Mathf.Lerp(currentHints.distance, cameraHints.distance, hintsDamping * Time.deltaTime);
		currentHints.azimuth = Mathf.LerpAngle(currentHints.azimuth, cameraHints.azimuth, hintsDamping * Time.deltaTime);
		currentHints.altitude = Mathf.Lerp(currentHints.altitude, cameraHints.altitude, hintsDamping * Time.deltaTime);
	}

	// fixed update
	public void FixedUpdate() {
		if(gameManager.avatarEnabled == false) {
			return;
		}
		
		// The order matters: the heading sample feeds UpdateCamera's catch-up, the motor gets its
		// input before the camera moves, and the aim is computed last from the final position.
		UpdateAvatarAzimuth();
		
		UpdateAvatarMotor();
		
		UpdateCamera();
	
		// The behind-avatar spring adds to the velocity that UpdateCamera has just integrated.
		if(enableBehind && noInputTime >= currentHints.delay) {
   			GetBehindAvatar();
		}
		
		DoLookAt();		
	}

	// update avatar azimuth
	private void UpdateAvatarAzimuth() {
		// Keeps this step's and the previous step's heading, in degrees with 0 along +z, for the
		// catch-up in UpdateCamera.
		oldAvatarAzimuth = newAvatarAzimuth;
		Vector3 avatarForward = avatarTransform.TransformDirection(Vector3.forward);
		newAvatarAzimuth = Mathf.Atan2(avatarForward.x, avatarForward.z) * Mathf.Rad2Deg;
	}

	// update avatar motor
	private void UpdateAvatarMotor() {
		Vector3 inputDirection = new Vector3(horizontal, 0f, vertical);
		avatarMotor.rawInputDirection = inputDirection;
	    
		Quaternion currentOrientation = thisTransform.rotation;
		float reference = inputReferenceDamping;
		if(vertical != 0f || horizontal != 0f) {
			Vector3 inputDir = new Vector3(horizontal, 0f, vertical);
			// The input is not normalized, so the test uses the raw forward component: with a
			// limit of 0.5, both (0,0,0.3) and a pure sideways (1,0,0) select the slower backward
			// damping.
			if(Vector3.Dot(inputDir, Vector3.forward) < referenceLimitAngleCos) {
				reference = backwardInputReferenceDamping;
			}
		}
		
		// The damping rate itself eases toward its goal, so switching between forward and backward
		// input changes the reference speed gradually.
		currentInputReferenceDamping = Mathf.Lerp(currentInputReferenceDamping, reference, inputReferenceDampingDamping * Time.deltaTime);

		// The reference follows the camera at that rate; a slow rate keeps backward input steady
		// while the camera turns.
		inputReference = Quaternion.Slerp(inputReference, currentOrientation, currentInputReferenceDamping * Time.deltaTime);
		
		inputDirection = inputReference * inputDirection;
		// Flattening and then normalizing gives a unit ground direction, and zero input stays zero
		// because normalizing a zero vector in Unity yields zero.
		inputDirection = Utils.ProjectOntoPlane(inputDirection, Vector3.up);

		avatarMotor.inputDirection = inputDirection.normalized;

		avatarMotor.inputJump = jump;
		avatarMotor.inputSpin = spin;
		avatarMotor.inputPunch = punch;
	}
	
	// update camera
	private void UpdateCamera() {
		// This look point sits targetFromFeet above the avatar's feet, and every spherical offset
		// is measured from it.
		Vector3 idealVector = avatarTransform.position + Vector3.up * targetFromFeet;
		Vector3 idealRelative = thisTransform.position - idealVector;

		// This is a damped drive: the speed settles at input*drive/damping, so full stick gives
		// 2000/20 = 100 degrees per second.
		float idealAzimuthAccel = cameraHorizontal * azimuthDrive - azimuthSpeed * azimuthDamping;
		azimuthSpeed += idealAzimuthAccel * Time.deltaTime;
		
		float idealElevationAccel = cameraVertical * elevationDrive - elevationSpeed * elevationDamping;
		elevationSpeed += idealElevationAccel * Time.deltaTime;
		
		Vector3 idealSpherical = Utils.CartesianToSpherical(idealRelative);
		// Automatic mode starts from the camera's actual offset and manual mode from the stored
		// angles, so the manual view does not drift with the spring.
		if(cameraOn == false) {
			idealSpherical.y += azimuthSpeed * Time.deltaTime;
			idealSpherical.z += elevationSpeed * Time.deltaTime;
		} else {
			idealSpherical.y = this.idealSpherical.y + azimuthSpeed * Time.deltaTime;
			idealSpherical.z = this.idealSpherical.z + elevationSpeed * Time.deltaTime;
		}
		// Elevation is clamped to the range from minElevation to maxElevation, which is -45 to 60
		// by default.
		idealSpherical.z = Mathf.Clamp(idealSpherical.z, minElevation, maxElevation);
		
		// Snaps the camera to the adjusted angles; the dynamics below start from this position.
		thisTransform.position = idealVector + Utils.SphericalToCartesian(idealSpherical);
		
		// remember azimuth in manual camera control
		this.idealSpherical.y = idealSpherical.y;
		
		if(cameraOn) {
			// remember pitch in manual camera control
			this.idealSpherical.z = idealSpherical.z;
		
			// update distance from the current hints
			this.idealSpherical.x = currentHints.distance;
			
			// adjust azimuth to catch up with avatar
			if(noInputTime < currentHints.delay) {
				// Turns the stored azimuth by the avatar's heading change since the last step, so
				// the view keeps its angle to the avatar.
				this.idealSpherical.y += Utils.SubstractAngles(newAvatarAzimuth, oldAvatarAzimuth);
			}
		}
		
		// currentSpherical receives a temporary slope tilt, while the stored angles stay
		// untouched.
		Vector3 currentSpherical = this.idealSpherical;
		if(currentHints.enableSlopeAdjust && !cameraOn && currentHints.mode == CameraHints.Mode.Relative) {
			Vector3 worldDirection = (avatarTransform.position - thisTransform.position);
			worldDirection = Utils.ProjectOntoPlane(worldDirection, Vector3.up).normalized;

			RaycastHit hit;		
			// cast a ray down just in front of the avatar, away from the camera,
			// up to a maximum distance of 4 meters. If it hits a ground slope,
			// adjust the pitch of the camera relative to the avatar so it can
			// see the slope in front of her.
			if(Physics.Raycast(avatarTransform.position + Vector3.up * 1.2f + worldDirection * 1.25f, -Vector3.up, out hit, 4f, groundSlope)) {
				// The floor normal is projected onto the vertical plane along the view direction:
				// flat ground gives 90 - 90 = 0, while a 20-degree uphill gives -20, which is
				// clamped to -10 and lowers the camera.
				Vector3 axis = Vector3.Cross(worldDirection, Vector3.up);
				Vector3 floorNormal = Utils.ProjectOntoPlane(hit.normal, axis);
				float angle = 90f - Vector3.Angle(worldDirection, floorNormal);
				currentSpherical.z += Mathf.Clamp(angle, -10f, 10f);
			}
		}

		Vector3 desiredVector = idealVector + Utils.SphericalToCartesian(currentSpherical);

		// Checking occlusion: we take a number of rays near
		// the avatar and check if they connect with the camera.
		// We could also consider that if a single ray makes
		// contact with the camera then the entire avatar would
		// be occluded, but we would probably need a larger
		// radius.
		
		// If there is any occlusion, we want to cast a large number
		// of rays (radiusRaysCount), and adjust the camera
		// around the obstruction point (point where the ray
		// intersects the geometry, multiplied per variable,
		// like 10 or so, which we call visibilitySteps).
		// Once we adjust the points to avoid collisions while
		// respecting the visibilitySteps constraint, then we
		// will finally have the desired a position of the camera.
		
	    bool occlusion = false;
		if(!cameraOn) {
		    for(int i = 0; i < occlusionPoints.Length; i++) {
		        // Draws lines from the four camera-rotated offsets around the look point to the
		        // desired position; any single blocked line starts the stepped search.
		        if(Physics.Linecast(idealVector + thisTransform.TransformDirection(occlusionPoints[i]), desiredVector, cameraOccluders.value)) {
		            occlusion = true;
		            break;
		        }
		    }
		}
	    
	    if(occlusion) {
		    float desiredStepDelta = 1f / visibilitySteps;
		    float desiredStep = desiredStepDelta;
		    // Walks toward the desired position in steps of 1/visibilitySteps, and each step point
		    // is pushed off obstacles using the camera-rotated rays.
		    while(desiredStep < 1f) {
		        Vector3 desiredStepPoint = Vector3.Lerp(idealVector, desiredVector, desiredStep);
		        for(int i = 0; i < radiusRays.Length; i++) {
		            CheckAndAdjust(ref desiredStepPoint, thisTransform.TransformDirection(radiusRays[i]), radius);
		        }
		        
		        // The pushed point at fraction s is scaled back out by 1/s: a point pushed 0.1
		        // sideways at s = 0.5 moves the full desired position 0.2 sideways, so later steps
		        // start from the corrected line.
		        desiredVector = idealVector + (desiredStepPoint - idealVector) / desiredStep;
		        desiredStep += desiredStepDelta;
		    }
		}		
		
		// apply the camera dynamics
		if(!cameraOn) {
   		    Vector3 relative = thisTransform.position - desiredVector;
		    // Applies per-axis spring and damping toward the desired position, with the distance
		    // terms acting on x and z and the altitude terms on y.
		    Vector3 acceleration = Vector3.Scale(-vectDistanceSpring, relative) + Vector3.Scale(-vectDistanceDamping, velocity) + Vector3.Scale(-vectAltitudeSpring, relative) + Vector3.Scale(-vectAltitudeDamping, velocity);
		    velocity += acceleration * Time.deltaTime;
		    thisTransform.position += velocity * Time.deltaTime;
		} else {
		    // Manual mode places the camera exactly, with no lag.
		    thisTransform.position = desiredVector;
		}
	    
	    // check the position and adjust it to avoid collisions
		if(!cameraOn) {
		    Vector3 tempPosition = thisTransform.position;
		    for(int i = 0; i < radiusRays.Length; i++) {
		        // These rays are used in world space, unlike the camera-rotated rays in the search
		        // above.
		        CheckAndAdjust(ref tempPosition, radiusRays[i], radius);
		    }
		    thisTransform.position = tempPosition;
		}
		
		// check for camera occlusion, if camera has been
		// occluded for a while then move it immediately to
		// the desired position
		occlusion = true;
		// Here the camera counts as occluded only when all four lines are blocked, and the check
		// runs in both modes.
		for(int i = 0; i < occlusionPoints.Length; i++) {
			if(!Physics.Linecast(idealVector + thisTransform.TransformDirection(occlusionPoints[i]), thisTransform.position, cameraOccluders.value)) {
				occlusion = false;
				break;
			}
		}
		if(occlusion) {
			occlusionTime += Time.deltaTime;
			// After more than maxOcclusionTime of continuous occlusion, 0.6 s by default, the
			// camera jumps to the desired position and the timer restarts.
			if(occlusionTime > maxOcclusionTime) {
				thisTransform.position = desiredVector;
				occlusionTime = 0;
			}
		} else {
			occlusionTime = 0f;			
		}
		
		// alpha away character as necessary
		if((idealVector - thisTransform.position).magnitude <= alphaDistance) {
			avatarLighting.SetAlpha(0.2f);
		} else {
			avatarLighting.SetAlpha(1.0f);
		}
		
	}
	
	// check and adjust
	private bool CheckAndAdjust(ref Vector3 pos, Vector3 dir, float length) {
		RaycastHit hit;
		// A hit at hit.distance moves pos back along dir by length - hit.distance, which leaves
		// the obstacle exactly length away: with radius 0.35 and a hit at 0.1, the point moves
		// 0.25. The shift matches the gap only for a unit dir, and every entry of radiusRays is
		// unit length.
		if(Physics.Raycast(pos, dir, out hit, length, cameraObstacles.value)) {
			float distance = length - hit.distance;
			pos -=  dir * distance;
			return true;
		}
		return false;
	}

	// get behind avatar
	private void GetBehindAvatar() {
		// Pulls the camera toward the offset defined by the hints, using currentHints.spring as
		// the spring and behindDamping as the damping.
		idealSpherical = GetIdealSphericalPosition();
		Vector3 currentVector = avatarTransform.position + Vector3.up * targetFromFeet;
		Vector3 idealVector = currentVector + Utils.SphericalToCartesian(idealSpherical);

		Vector3 idealRelative = thisTransform.position - idealVector;			
		Vector3 acceleration = -currentHints.spring * idealRelative - behindDamping * velocity;
		velocity += acceleration * Time.deltaTime;
		thisTransform.position += velocity * Time.deltaTime;
				
		idealSpherical = GetIdealSphericalPosition();
	}

	// get ideal spherical position
	private Vector3 GetIdealSphericalPosition() {
		// Absolute mode uses the hint azimuth as it is, and relative mode adds the avatar's
		// heading, so a hint of 180 with the avatar facing 90 gives 270. Axis mode ignores the
		// hint and takes the horizontal direction from the axis transform to the avatar.
		float azimuth = currentHints.azimuth;
		if(currentHints.mode == CameraHints.Mode.Relative) {
			Vector3 forward = avatarTransform.TransformDirection(Vector3.forward);
			azimuth += Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg;
		} else if(currentHints.mode == CameraHints.Mode.Axis) {
			Vector3 direction = avatarTransform.position - currentHints.axis.position;
			direction = Utils.ProjectOntoPlane(direction, Vector3.up);
			azimuth = Utils.VectorToOrientation(direction);
		}
		return new Vector3(currentHints.distance, azimuth, currentHints.altitude);
	}

	// do look at
	private void DoLookAt() {
		if(!cameraOn) {
			// In automatic mode the aim point follows the avatar on its own spring.
			Vector3 avatarTarget = avatarTransform.position;
			if(currentHints.mode == CameraHints.Mode.Relative) {
				// Relative mode leads the aim ahead of the avatar by speed times leadFactor, so a
				// speed of 6 with a factor of 0.5 gives 3 units in front.
				avatarTarget += avatarTransform.TransformDirection(Vector3.forward) * avatarMotor.currentSpeed * leadFactor;	
			}
			
			Vector3 toVector = target - avatarTarget;
			// With the default spring, lookAtDamping is sqrt(20)*2.5, about 11.2.
			Vector3 acceleration = -lookAtSpring * toVector - lookAtDamping * targetVelocity;
			targetVelocity += acceleration * Time.deltaTime;
			target += targetVelocity * Time.deltaTime;
			
			// When the avatar falls faster than vertLookAtSpeedLimit, -8 by default, the aim point
			// also drops with it, so the spring lag does not leave the aim above the avatar.
			if(avatarMotor.velocity.y < vertLookAtSpeedLimit) {
				target += Vector3.up * avatarMotor.velocity.y * Time.deltaTime;
			}

			// Absolute and axis modes shift the aim point so that the camera-to-aim azimuth eases
			// toward the hint azimuth or the axis direction.
			if(currentHints.mode == CameraHints.Mode.Absolute) {
				Vector3 spherical = Utils.CartesianToSpherical(thisTransform.position - target);
				spherical.y = currentHints.azimuth;
				Vector3 targetVector = thisTransform.position - Utils.SphericalToCartesian(spherical);
				target = Vector3.Lerp(target, targetVector, absoluteAzimuthDamping * Time.deltaTime);
			} 
			
			if(currentHints.mode == CameraHints.Mode.Axis) {
				Vector3 spherical = Utils.CartesianToSpherical(thisTransform.position - target);
				Vector3 direction = avatarTransform.position - currentHints.axis.position;
				direction = Utils.ProjectOntoPlane(direction, Vector3.up);
				spherical.y = Utils.VectorToOrientation(direction);
				Vector3 targetVector = thisTransform.position - Utils.SphericalToCartesian(spherical);
				target = Vector3.Lerp(target, targetVector, axisAzimuthDamping * Time.deltaTime);				
			}
			
		} else {
			// Manual mode aims straight at the avatar, with no spring.
			target = avatarTransform.position;
		}

		Vector3 currentAvatarTarget = target + Vector3.up * targetFromFeet;
		Quaternion targetRotation = Quaternion.LookRotation(currentAvatarTarget - thisTransform.position);

		Vector3 avatarVector = avatarTransform.position + Vector3.up * targetFromFeet;
		Vector3 toTarget = currentAvatarTarget - thisTransform.position;
		// If the aim strays more than maxLeadAngle from the avatar, the rotation is slerped from
		// the avatar-facing rotation by maxLeadAngle/angle: 30 degrees off with a limit of 15
		// gives t = 0.5, about 15 degrees off.
		float angle = Mathf.Abs(Vector3.Angle(toTarget, avatarVector - thisTransform.position));
		if(angle > maxLeadAngle) {
			Quaternion avatarRotation = Quaternion.LookRotation(avatarVector - thisTransform.position);
			targetRotation = Quaternion.Slerp(avatarRotation, targetRotation, maxLeadAngle / angle);
		}

		thisTransform.rotation = targetRotation;
	}
}
