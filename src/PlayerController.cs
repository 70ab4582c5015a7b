/*
 * Moves a Rigidbody player from joystick or keyboard input. Each FixedUpdate runs a ground check
 * and reads input. It then pushes with impulses up to a target speed, and handles jumps, auto-jump
 * onto one-block steps, Y freezing while idle, and fly mode without gravity. A jump request
 * (m_Jump) can come from Jump, the joystick click or auto-jump. It is used only while grounded and
 * is cleared at the end of every FixedUpdate. Update handles the jump button and counts distance
 * run. Walk, run and idle animations are cross-faded together with a looping footstep sound.
 */
using System;
using Libs;
using UnityEngine;

using Libs.Unity.Attributes;
using MyDebuger;
using Voxel.Math;

[RequireComponent (typeof(Actor))]
[RequireComponent (typeof(Rigidbody))]
public class PlayerController : YcBehaviour
{
    public AudioSource WalkSoundSource;

	public Camera cam;
	public bool AutoJump;

	public Vector3 Delta = Vector3.zero;
	private Rigidbody m_RigidBody;
	private float m_YRotation;
	private Vector3 m_GroundContactNormal;
	/// <summary>
	/// m_Jump is a one-tick request; m_Jumping stays true from take-off until GroundCheck sees a
	/// landing.
	/// </summary>
	private bool m_Jump, m_PreviouslyGrounded, m_Jumping, m_IsGrounded;
	public GameJoystick Joystick;
	public enum MoveState
	{
		Walk,
		Run,
		Fly
	}
    private MoveState _state;

    [MonoBean]
    private Player _player;

	public event Action<MoveState> OnStateChanged;

	public Vector3 Velocity
	{
		get { return m_RigidBody.velocity; }
	}

	public bool Grounded
	{
		get { return m_IsGrounded; }
	}

	public bool Jumping
	{
		get { return m_Jumping; }
	}

    public MoveState State
    {
        get {
            return _state;
        }
        set {
            if(value == _state)
            {
                return;
            }
            // Walk and run differ only in footstep pitch; fly turns gravity off and leaves the
            // pitch as it is.
            switch (value)
            {
                case MoveState.Walk:
                    rigidbody.useGravity = true;
                    _player.WalkSoundSource.pitch = 1.1f;
                    break;
                case MoveState.Run:
                    rigidbody.useGravity = true;
                    _player.WalkSoundSource.pitch = 1.25f;
                    Debuger.Log("Run");
                    break;
                case MoveState.Fly:
                    rigidbody.useGravity = false;
                    break;
            }
            if (OnStateChanged != null)
            {
                // The event fires before _state is updated, so handlers that read State still see
                // the old value.
                OnStateChanged(value);
            }
            _state = value;
        }
    }

    // Use this for initialization
	public void Start ()
    {
        // Clips are registered before any PlayAnimation call, and the Rigidbody is fetched here,
        // so Velocity and FixedUpdate need Start to have run.
        InitAnimation();
        m_RigidBody = GetComponent<Rigidbody> ();
		Joystick.OnClickAction += () => m_Jump = true;
	}

	private void GroundCheck ()
	{
	    // Fly mode counts as airborne and jumping, which skips the grounded branch and the
	    // stick-to-ground snap in FixedUpdate.
	    if (State == MoveState.Fly)
	    {
	        m_Jumping = true;
            m_PreviouslyGrounded = false;
	        m_IsGrounded = false;
            m_GroundContactNormal = Vector3.up;
	        return;
	    }
	    m_PreviouslyGrounded = m_IsGrounded;
        if (GetComponent<Creature>().CheckGround())
		{
			m_IsGrounded = true;
			m_GroundContactNormal = Vector3.up;
		}
		else
		{
			m_IsGrounded = false;
			// The normal is always up, so SlopeMultiplier evaluates the curve at 0 degrees and
			// returns 1.
			m_GroundContactNormal = Vector3.up;
		}
		// m_Jumping is cleared only on the change from airborne to grounded.
		if (!m_PreviouslyGrounded && m_IsGrounded && m_Jumping)
		{
			m_Jumping = false;
		}
	}

	public MovementSettings movementSettings = new MovementSettings();
	public AdvancedSettings advancedSettings = new AdvancedSettings();

	[Serializable]
    public class MovementSettings
    {
        public float ForwardSpeed = 8.0f;   // Speed when walking forward
        public float BackwardSpeed = 4.0f;  // Speed when walking backwards
        public float StrafeSpeed = 4.0f;    // Speed when walking sideways
        public float RunMultiplier = 2.0f;   // Speed when sprinting
        public KeyCode RunKey = KeyCode.LeftShift;
        public float JumpSpeed = 30.0f;
        public AnimationCurve SlopeCurveModifier = new AnimationCurve(new Keyframe(-90.0f, 1.0f), new Keyframe(0.0f, 1.0f), new Keyframe(90.0f, 0.0f));

        public void UpdateDesiredTargetSpeed(Vector2 input, bool running)
        {
            // Zero input keeps the previous target speed. Any other input matches at least one
            // branch, so the run multiplier always applies to a fresh base value and never builds
            // up.
            if (input == Vector2.zero) return;
            if (input.x > 0 || input.x < 0)
            {
                //strafe
                CurrentTargetSpeed = StrafeSpeed;
            }
            if (input.y < 0)
            {
                //backwards
                CurrentTargetSpeed = BackwardSpeed;
            }
            if (input.y > 0)
            {
                //forwards
                //handled last as if strafing and moving forward at the same time forwards speed should take precedence
                CurrentTargetSpeed = ForwardSpeed;
            }
            // Example: input (0.5, 0.7) while running goes strafe 4, then forward 8, then 16.
            if (running)
                CurrentTargetSpeed *= RunMultiplier;
        }
        
        [HideInInspector]
        public float CurrentTargetSpeed = 8f;
    }

	[Serializable]
	public class AdvancedSettings
	{
		public bool airControl;
		public float shellOffset;

		public float groundCheckDistance = 0.01f;
		public float stickToGroundHelperDistance = 0.5f;
		public float slowDownRate = 20f;
		public float airControlParam = 0.3f;
		public float flyControlParam = 1.3f;
		public float drag = 5f;
		public float flyJump = 4f;

	}

    void FixedUpdate()
    {
		GroundCheck();
		Vector2 input = GetInput();

		// Movement needs non-zero input and either ground contact or air control.
		if ((Mathf.Abs(input.x) > float.Epsilon || Mathf.Abs(input.y) > float.Epsilon) && (advancedSettings.airControl || m_IsGrounded))
		{
            float mulParam = 1;
            if (advancedSettings.airControl && !m_IsGrounded)
            {
                // The multiplier is 1 on the ground, flyControlParam (1.3) when flying, and
                // airControlParam (0.3) when falling with air control.
                mulParam = State == MoveState.Fly ? advancedSettings.flyControlParam : advancedSettings.airControlParam;
            }

			Vector3 desiredMove = cam.transform.forward*input.y + cam.transform.right*input.x;
			// Normalizing after projecting onto the plane drops how far the stick is pushed and
			// any camera pitch, so any input direction gets full target speed.
			desiredMove = Vector3.ProjectOnPlane(desiredMove, m_GroundContactNormal).normalized;

		    desiredMove.x = desiredMove.x*movementSettings.CurrentTargetSpeed * mulParam;
		    desiredMove.z = desiredMove.z*movementSettings.CurrentTargetSpeed * mulParam;
		    desiredMove.y = desiredMove.y * movementSettings.CurrentTargetSpeed * mulParam;
		    // mulParam is not squared, so with a target of 8 the push stops at 8 m/s on the
		    // ground, about 9.1 when flying and about 4.4 in the air.
		    if (m_RigidBody.velocity.sqrMagnitude <
		        (movementSettings.CurrentTargetSpeed * movementSettings.CurrentTargetSpeed)*mulParam)
		    {
		        desiredMove.y = 0;
		        m_RigidBody.AddForce(desiredMove*SlopeMultiplier(), ForceMode.Impulse);
		    }
		    if (State == MoveState.Run)
		    {
		        PlayAnimation(2);
		    }
		    else if (State == MoveState.Walk)
		    {
		        PlayAnimation(1);
		    }
		    else if (State == MoveState.Fly)
            {
                PlayAnimation(1);
            }
            walking = true;
		}
		else
		{
		    // The horizontal velocity is zeroed once, on the first tick without input, so the
		    // player stops at once instead of sliding.
		    if (walking)
		    {
                Vector3 vel = m_RigidBody.velocity;
                vel.x = 0;
                vel.z = 0;
                m_RigidBody.velocity = vel;
            }
		    walking = false;
            PlayAnimation(0);
		}
        
        

		if (m_IsGrounded)
		{
			m_RigidBody.drag = advancedSettings.drag;

			if (m_Jump)
			{
		        // Drag is removed so the jump speed (30 by default) is not damped on the take-off
		        // tick.
		        m_RigidBody.drag = 0f;
		        m_RigidBody.velocity = new Vector3(m_RigidBody.velocity.x, movementSettings.JumpSpeed, m_RigidBody.velocity.z);
			    m_Jumping = true;
                m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
			}
            if (!m_Jump && !m_Jumping)
            {
                // While standing on the ground without jumping, Y is frozen so the body does not
                // drift vertically.
                m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation |
                                          RigidbodyConstraints.FreezePositionY;
            }

		    bool autoJumping = false;
			if (AutoJump)
			{
			    Vector3 direct = cam.transform.forward*input.y + cam.transform.right*input.x;
			    Vector3i t;
			    if (CheckAutoJump(direct, out t))
			    {
			        autoJumping = true;
                    m_Jump = true;
			        m_Jumping = true;
                    m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;
                    // The current velocity is projected onto the move direction and cut to unit
                    // length, then given autoJumpSpeed upward. From rest the horizontal part is
                    // zero and only the lift remains.
                    Vector3 velo = Vector3.Project(m_RigidBody.velocity, direct);
			        velo.Normalize();
                    velo.y = autoJumpSpeed;
                    m_RigidBody.velocity = velo;
			    }
			}
            advancedSettings.stickToGroundHelperDistance = autoJumping ? 0.7f : 0.1f;
			if (!m_Jumping)
			{
			    if (Mathf.Abs(input.x) < float.Epsilon &&
			        Mathf.Abs(input.y) < float.Epsilon)
			    {
			        // A slow, input-free body on the ground is put to sleep to stop small drifts.
			        if (m_RigidBody.velocity.magnitude < 1f)
			        {
			            m_RigidBody.Sleep();
			        }
			    }
			}
		}
		else
		{
		    m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation;

            // Flying keeps ground drag so the player slows when input stops; falling has no drag.
            m_RigidBody.drag = State == MoveState.Fly ? advancedSettings.drag : 0f;
            
            
            if (m_PreviouslyGrounded && !m_Jumping)
			{
				// Runs on the first airborne tick after walking off an edge without jumping.
				StickToGroundHelper();
			}
		}
		m_Jump = false;
        
		// Whatever was placed in Delta is applied once as a velocity change, then cleared.
		m_RigidBody.AddForce(Delta, ForceMode.VelocityChange);

	    Delta = Vector3.zero;
        
        // FreezeY overrides everything above; the huge drag halts all remaining motion.
        if (_player.FreezeY)
	    {
	        m_RigidBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
	        m_RigidBody.drag = 1E+10f;
	    }
	}

    public float autoJumpSpeed;

    private bool CheckAutoJump(Vector3 direct, out Vector3i target)
    {
        target = Vector3i.Zero;
        var h = 0.85f;

        // Weak input (below 0.2) never triggers an auto-jump.
        if (direct.magnitude < 0.2f) 
            return false;

        direct.y = 0;
        direct = direct.normalized;

        var bounds = collider.bounds;
        var center = bounds.center;
        // The rays start 0.5, 1.5 and 2.5 units above the collider's bottom and point horizontally
        // along the move direction.
        center.y = bounds.min.y + 0.5f;
        Ray lowRay = new Ray(center - new Vector3(0, 0, 0), direct);
        Ray midRay = new Ray(center + new Vector3(0, 1, 0), direct);
        Ray topRay = new Ray(center + new Vector3(0, 2, 0), direct);
        
        Debug.DrawRay(lowRay.origin, lowRay.direction);
        Debug.DrawRay(midRay.origin, midRay.direction);
        Debug.DrawRay(topRay.origin, topRay.direction);
        
        var lowHit = BlockRay.Raycast(lowRay, out target, h, true);
        
        Vector3i tmp;
        bool midHit = BlockRay.Raycast(midRay, out tmp, h, true);
        
        bool topHit = BlockRay.Raycast(topRay, out tmp, h + 1, true);
        
        // True only for a block ahead at foot level with nothing ahead at the two heights above
        // it: a one-block step with headroom. target receives the foot-level hit.
        return (lowHit && !midHit & !topHit);
    }

		
    bool walking = false;
    public AnimationClip walk;
    public AnimationClip run;
    public AnimationClip idle;
    public AnimationClip randomIdle;
    Animation[] animations;
    void InitAnimation()
    {
        // Each child Animation receives the same clip names that PlayAnimation cross-fades to; a
        // clip left unset is not added.
        animations = GetComponentsInChildren<Animation>();
        foreach (var anim in animations)
        {
            if (walk != null)
            {
                anim.AddClip(walk, "walk");
                anim["walk"].speed = 1.5f;
            }
            if (run != null)
            {
                anim.AddClip(run, "run");
            }
            if (idle != null)
            {
                anim.AddClip(idle, "idle");
            }
            if (randomIdle != null)
            {
                anim.AddClip(randomIdle, "randomIdle");
            }
        }
    }

    void PlayAnimation(int type)
    {
        switch (type)
        {
                case 0:
                // Each idle call has a 0.1% chance to start the one-shot random idle.
                if(UnityEngine.Random.value > 0.999)
                {
                    foreach (Animation anim in animations)
                    {
                        anim.wrapMode = WrapMode.Once;
                        anim.CrossFade("randomIdle");
                    }
                }
                // Idle is resumed only once the first Animation is not playing the random idle, so
                // needs at least one child Animation.
                if (!animations[0].IsPlaying("randomIdle"))
                {
                    foreach (Animation anim in animations)
                    {
                        anim.wrapMode = WrapMode.Loop;
                        anim.CrossFade("idle");
                    }
                }
                WalkSoundSource.Stop();
                break;
                case 1:
                foreach (Animation anim in animations)
                {
                    anim.wrapMode = WrapMode.Loop;
                    // Type 1 (walk, also used for fly) and type 2 (run) loop their clip with a 0.3
                    // s cross-fade and start the footstep loop if it is silent.
                    anim.CrossFade("walk", 0.3f, PlayMode.StopSameLayer);
                    WalkSoundSource.loop = true;
                    if (!WalkSoundSource.isPlaying)
                    {
                        WalkSoundSource.Play();
                    }
                }
                break;
                case 2:
                foreach (Animation anim in animations)
                {
                    anim.wrapMode = WrapMode.Loop;
                    anim.CrossFade("run", 0.3f, PlayMode.StopSameLayer);
                    WalkSoundSource.loop = true;
                    if (!WalkSoundSource.isPlaying)
                    {
                        WalkSoundSource.Play();
                    }
                }
                break;
        }
    }


	private void StickToGroundHelper ()
	{
		// Rounds to the nearest whole unit: at y = 10.3 the delta is -0.3, so with fixedDeltaTime
		// 0.02 the vertical velocity becomes -0.006.
		float currentY = Mathf.Round(m_RigidBody.position.y);

		float delta = currentY - m_RigidBody.position.y;

		m_RigidBody.velocity = new Vector3(m_RigidBody.velocity.x, delta* Time.fixedDeltaTime, m_RigidBody.velocity.z);
	}

    private static Vector3 ProjectToPlane(Vector3 v, Vector3 direct)
    {
        // Removes the component of v along direct.
        return v - Vector3.Project(v, direct);
    }
    
    private float SlopeMultiplier ()
	{
		float angle = Vector3.Angle(m_GroundContactNormal, Vector3.up);
		// Angle 0 maps to 1, 90 to 0 on the default curve.
		return movementSettings.SlopeCurveModifier.Evaluate(angle);
	}


    private Vector3 lastPosition = Vector3.zero;
    private float distance = 0;
    public void Update()
    {
        if (Input.GetButtonDown("Jump"))
        {
            Jump();
        }
        if (State == MoveState.Run)
        {
            // A zero lastPosition means no start point yet, so the first running frame only
            // records one.
            if(lastPosition != Vector3.zero)
            {
                if(distance < 1)
                {
                    distance += Vector3.Distance(lastPosition, transform.position);
                    lastPosition = transform.position;
                }
                else
                {
                    // Each whole unit run reports one step to DailyQuest and takes 1 off the
                    // running total. Positions are not sampled on that frame, so the movement is
                    // counted on the next one.
                    SingletonScript<DailyQuest>.Instance.RunDistance();
                    distance --;
                }
            }
            else
            {
                lastPosition = transform.position;
            }
        }
    }

	public void Jump ()
	{
		// The request only acts if FixedUpdate runs while grounded; otherwise it is cleared unused
		// at the end of that tick.
		if (!m_Jump)
		{
			m_Jump = true;
		}
	}

	private Vector2 GetInput ()
	{
		Vector2 input;
		input = Joystick.Axis;

	    Vector2 keyInput;
        keyInput = new Vector2{x =  Input.GetAxis("Horizontal"), y = Input.GetAxis("Vertical")};
        
        // Any non-zero keyboard axis replaces the joystick completely.
        if(keyInput != Vector2.zero)
        {
            input = keyInput;
        }

		// Reading input also sets the target speed, so every GetInput call updates
		// CurrentTargetSpeed.
		movementSettings.UpdateDesiredTargetSpeed(input, State == MoveState.Run);
		return input;
	}

	public void Fly()
	{
		// Adds flyJump (4 by default) of upward velocity at once, whatever the current state.
		m_RigidBody.AddForce(0, advancedSettings.flyJump, 0, ForceMode.VelocityChange);
	}
}
