/*
 * Drives a fairy object with a per-frame state machine: Update dispatches on m_FairyState to walk
 * to a fixed point, trail a followed object at a loose distance, or fly along a four-point Bezier
 * curve into a fixed slot in camera space, where it then stays parked. SetToCamera builds the
 * curve, the start and end rotations and a callback that Update fires once on arrival; calling it
 * again while parked either runs the callback at once or re-flies to the other slot. Awake stores
 * the object in the static m_Instance, so the most recently awakened fairy is the one reached
 * statically. The speech helpers show dialogue bubbles through the GUI manager and remove them
 * after a delay with coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class MobFairy : BaseObject
{
	/// <summary>
	/// Camera is where the fly-in ends and nothing moves any more; WalkingToPoint drops back to
	/// None on arrival, and None makes Update do nothing.
	/// </summary>
	private enum FairyState
	{
		None = 0,
		WalkingToPoint,
		FollowingTarget,
		ComingToCamera,
        Camera,
    }
     
    /// <summary>
    /// SetToCamera only tests for Right, so Left and Center both use the L coefficients.
    /// </summary>
    public enum FairyPosition
    {
        Left = 0,
        Center,
        Right
    }
    /// <summary>
    /// The side offsets are multiplied by the screen aspect ratio before use, so on a 16:9 screen
    /// the right slot sits about 1.78 * 2.6 ≈ 4.6 units right of centre, DepthPosition units in
    /// front of the camera.
    /// </summary>
    public float DepthPosition = 20f;
    public float SidePositionR = 2.6f;
    public float HeightPositionR = -1.1f;

    public float SidePositionL = -2.2f;
    public float HeightPositionL = -0.8f;
    
    public const float FlyingHeight = 0f;

    public float FlyingToCameraDuration = 3.0f;

    #region Static

    public static MobFairy m_Instance;

    #endregion


    #region variables

    // fairy is on the right (standing near BatMan) or left (standing near ReadingBook)
    private FairyPosition m_FairyPosition;

    /// <summary>
    /// Units per second, scaled by Time.deltaTime in both walking modes.
    /// </summary>
    public const float WalkingSpeed = 4f;

	private FairyState m_FairyState;

    // rotation enable while entering the camera
    bool m_EnableRotation;

    #endregion


    #region Position variables

    // Destination point while FairyState == WalkingToPoint
    private Vector3 m_DestinationPoint;

    // Object that fairy is following while FairyState == FollowingTarget
    private BaseObject m_FollowingTarget;

	// needed distance to travel from the target
	private Vector2 NormalDistanceToTarget = new Vector2( 0f, 6f );

	// walking distance = left distance + random(RandomWalkingDistance.x, RandomWalkingDistance.y)
	private Vector2 RandomWalkingDistance = new Vector2( 4f, 6f );

    // what distance left to walk while fairy is followed by a WalkingDistance
	private float m_WalkingDistanceLeft;

    // whether fairy is walking to the target
	private bool m_WalkingToTarget = false;

    #endregion

    #region scrolling vars

    // current time elapsed from the beginning of fairy flying
	private float m_Time; 

    // bezie points used for fairy animation in camera space
	private List< Vector3 > m_BeziePoints;

    // rotation while entering camera
	private Quaternion m_StartRotation;
	private Quaternion m_FinalRotation;

    // Called when fairy came to camera position
    UnityAction m_CameraCallback;
    #endregion

    #region BaseObject implementation

    protected override void Awake()
	{
		base.Awake();

		// Each Awake overwrites this, so the last fairy to wake wins.
		m_Instance = this;
	
	}

	/// <summary>
	/// Left empty so the fairy never requests an instance id.
	/// </summary>
	protected override void RequestNewInstanceId()
    {
		// Instruments' numbers are always 0
    }

    #endregion

    #region Fairy states

    /// <summary>
    /// Walk to the specified point in bank space.
    /// </summary>
    /// <param name="point">Point.</param>
    public void WalkToThePoint(Vector3 point)
    {
        m_DestinationPoint = point;
        m_FairyState = FairyState.WalkingToPoint;
    }

    private void LookAtTarget(){
        // The up vector is the negated gravity at the fairy's position; it is passed both to the
        // projection helper and to LookAt. m_FollowingTarget must be set before this runs.
        Vector3 gravity = -m_FollowingTarget.m_MyGameManager.m_PhysicsManager.GetGravityForPosition( m_Transform.localPosition );
        m_Transform.LookAt( m_Transform.localPosition + PhysicsManager.GetLookVectorProjection(m_FollowingTarget.m_Transform.localPosition - m_Transform.localPosition, gravity), gravity );
    }
    /// <summary>
    /// Follow the specified target in bank space.
    /// </summary>
    /// <param name="target">Target.</param>
    public void FollowTarget(BaseObject target)
    {
        // A null target throws on the next statement, so callers must pass a live object.
        m_FollowingTarget = target;
        m_FairyState = FairyState.FollowingTarget;

        // put fairy on the surface immediately to prevent fairy float in the air
        target.m_MyGameManager.m_PhysicsManager.PutOnTheSurface( this, 0f );

		// turn a Fairy into the right direction
		LookAtTarget();
    }

    #endregion

    #region Scrolling

    /// <summary>
    /// Sets fairy to camera space
    /// </summary>
    /// <param name="position">Position.</param>
    public void SetToCamera(FairyPosition position, UnityAction callback )
    {
		// fairy coeeficients
		float coeffPositionX, coeffPositionY;
		if ( position == FairyPosition.Right )
		{
			coeffPositionX = SidePositionR;
			coeffPositionY = HeightPositionR;
		}
		else   
		{
			coeffPositionX = SidePositionL; 
			coeffPositionY = HeightPositionL; 
		}


        // Already parked: either nothing moves or the fairy re-flies sideways from its current
        // camera-space position.
        if (m_FairyState == FairyState.Camera)
        {
            if (m_FairyPosition == position)
            {
                // Same slot requested, so the callback runs immediately and is not stored.
                callback();
            }
            else
            {
                m_FairyState = FairyState.ComingToCamera;

                m_FairyPosition = position;
                // Starting the clock at half the duration makes the side switch take
                // FlyingToCameraDuration / 2, e.g. 1.5 s at the default 3 s; the first three
                // control points are all the current position.
                m_Time = FlyingToCameraDuration / 2f;
                m_BeziePoints = new List<Vector3>();
                m_BeziePoints.Add(m_Transform.localPosition);
                m_BeziePoints.Add(m_Transform.localPosition);
                m_BeziePoints.Add(m_Transform.localPosition);

                m_BeziePoints.Add(Vector3.forward * DepthPosition + Vector3.right * (float)Screen.width / (float)Screen.height * coeffPositionX + coeffPositionY * Vector3.up);

                m_StartRotation = m_Transform.localRotation;
                m_FinalRotation = new Quaternion();
                Transform cameraTransform = CameraTracker.m_CameraTrm;
                // The target rotation faces back toward the camera, turned sideways by 1.65 times
                // the side offset scaled by the aspect ratio.
                m_FinalRotation.SetLookRotation(-cameraTransform.right * (float)Screen.width / (float)Screen.height * coeffPositionX * 1.65f - cameraTransform.forward * DepthPosition, cameraTransform.up);

                // Setting the world rotation and reading localRotation converts the
                // camera-relative look rotation into parent space; the start rotation is then
                // restored so the flight begins from it.
                m_Transform.rotation = m_FinalRotation;
                m_FinalRotation = m_Transform.localRotation;
                m_Transform.localRotation = m_StartRotation;

                // No full spin is added when only switching sides.
                m_EnableRotation = false;
                m_CameraCallback = callback;
            }
        }
        else
        {
            m_FairyState = FairyState.ComingToCamera;
            m_FairyPosition = position;

            m_Time = 0.0f;

            Transform cameraTransform = CameraTracker.m_CameraTrm;
            // Reparenting to the camera keeps the world position, so the localPosition read next
            // is already in camera space and every control point is camera-relative.
            m_Transform.parent = cameraTransform;

            m_BeziePoints = new List<Vector3>();
            m_BeziePoints.Add(m_Transform.localPosition);
            // The second control point is offset 50 units from the start along a vector derived
            // from the fairy's up axis, and the third is a fixed point 30 forward and 20 down.
            m_BeziePoints.Add(m_Transform.localPosition + 50 * m_Transform.worldToLocalMatrix.MultiplyVector(m_Transform.up));
            m_BeziePoints.Add(Vector3.forward * 30f - Vector3.up * 20f);

            m_BeziePoints.Add(Vector3.forward * DepthPosition + Vector3.right * (float)Screen.width / (float)Screen.height * coeffPositionX + coeffPositionY * Vector3.up);

            // The system of coordinates should be returned to parent's after fairy will come to camera
            m_StartRotation = m_Transform.localRotation;
            m_FinalRotation = new Quaternion();
            m_FinalRotation.SetLookRotation(-cameraTransform.right * (float)Screen.width / (float)Screen.height * 1.65f * coeffPositionX - cameraTransform.forward * DepthPosition, cameraTransform.up);

            m_Transform.rotation = m_FinalRotation;
            m_FinalRotation = m_Transform.localRotation;
            m_Transform.localRotation = m_StartRotation;

            m_CameraCallback = callback;
            // Enables the extra spin that Update adds during this first entry flight.
            m_EnableRotation = true;
        }
    }

    #endregion

    #region Overrided Methods

    public override bool InitObject()
	{
		if (!base.InitObject())
			return false;

		// The collider stays off while the fairy exists; OnDestroy turns it back on if it is still
		// present.
		m_Collider.enabled = false;

        return true;
	}

	protected override void OnDestroy ()
	{
		base.OnDestroy ();

		if (m_Collider != null)
		{
			m_Collider.enabled = true;
		}

	}

    public void ClearState()
    {
        m_FairyState = FairyState.None;
    }

    #endregion

    #region BaseObject

    protected override void ApplyMobTag()
    {
        mobTag = MobTag.None;
    }

    public override float GetBarHeight()
	{
		return 1.5f;
	}

    public override void CreateInfoAboveTheObject(bool namenLevel, bool bar)
    {
        // Nothing to do
       
    }

    #endregion

    #region Moving

    private void WalkToPoint()
    {
        Vector3 diff = m_DestinationPoint - m_Transform.position;
        float dist = diff.magnitude;
        // When the remaining distance is under one frame's step (about 0.067 at 60 fps), the fairy
        // snaps to the point and stops instead of overshooting.
        if (dist < WalkingSpeed * Time.deltaTime)
        {
            m_Transform.position = m_DestinationPoint;
            m_FairyState = FairyState.None;
        }
        else
        {
            m_Transform.position += diff / dist * Time.deltaTime * WalkingSpeed;
        }
    }

    public ElementBase GiveFairySpell(SpellType type)
    {
        ElementBase spell = SpellManager.GetSpell(type, 1);
        // The spell is added to the fairy's own list and parented to it, and is also returned to
        // the caller.
        m_AvailableSpells.Add(spell);
        spell.m_Parent = this;
        return spell;
    }

    private void FollowTheTarget()
    {
        if (m_FollowingTarget == null)
        {
            m_FairyState = FairyState.None;
            return;
        }

        Vector3 posDiff = m_FollowingTarget.m_Transform.position - m_Transform.position;
        float posDiffMagnitude = posDiff.magnitude;

        // With a lower bound of 0 only the upper bound of 6 can trigger walking. Once walking, the
        // fairy keeps going until it has used a random 4 to 6 unit budget and is back within
        // range: at 8 away with a budget of 5, it stops only after covering 5 units.
        if (posDiffMagnitude < NormalDistanceToTarget.x || posDiffMagnitude > NormalDistanceToTarget.y)
        {
            // we need to move
            if (!m_WalkingToTarget)
            {
                m_WalkingToTarget = true;
                m_WalkingDistanceLeft = Random.Range(RandomWalkingDistance.x, RandomWalkingDistance.y);
            }
        }
        else
        {
            // we need to stay
            if (m_WalkingToTarget && m_WalkingDistanceLeft < 0.0f)
            {
                m_WalkingToTarget = false;
            }
        }

        if (m_WalkingToTarget)
        {
            m_WalkingDistanceLeft -= Time.deltaTime * WalkingSpeed;

            m_Transform.position += posDiff / posDiffMagnitude * Time.deltaTime * WalkingSpeed;
            // Each step is followed by snapping back onto the surface so the fairy does not drift
            // off the ground.
            m_MyGameManager.m_PhysicsManager.PutOnTheSurface( this, 1f );
        }

		// turn a Fairy into the right direction
		LookAtTarget();
    }

    #endregion
    // Update is called once per frame
    void Update()
    {
        switch (m_FairyState)
        {
            case FairyState.WalkingToPoint:
                WalkToPoint();
                break;
            case FairyState.FollowingTarget:
                FollowTheTarget();
                break;
            case FairyState.ComingToCamera:
                m_Time += Time.deltaTime;

                float bezieTime = m_Time / FlyingToCameraDuration;
                // Clamping makes the last frame land exactly on the final control point and
                // rotation.
                if (bezieTime >= 1f)
                {
                    bezieTime = 1f;
                }
                m_Transform.localPosition = SunnyFunctions.GetBeziePoint(m_BeziePoints[0], m_BeziePoints[1], m_BeziePoints[2], m_BeziePoints[3], bezieTime);

                m_Transform.localRotation = Quaternion.Lerp(m_StartRotation, m_FinalRotation, bezieTime);

                int rotDirection = m_FairyPosition == FairyPosition.Right ? 1 : -1;
                if (m_EnableRotation)
                {
                    // The spin is applied on top of the lerped rotation and reaches 360 degrees at
                    // t = 1, so the final orientation equals m_FinalRotation; Right spins one way
                    // and the other slots spin the opposite way.
                    m_Transform.Rotate(Vector3.up, bezieTime * 360.0f * rotDirection);
                }

                if (bezieTime >= 1f)
                {
                    // fairy has come to camera space
                    m_FairyState = FairyState.Camera;
                    if (m_CameraCallback != null)
                    {
                        m_CameraCallback();
                        // Cleared after the call so it fires only once per flight.
                        m_CameraCallback = null;
                    }
                }
                break;
            case FairyState.Camera:
                break;
        }
    }

    #region Fairy speech

    IEnumerator WaitForBubble( FENNOVO.DialogueBubble bubble, float time )
    {
        yield return new WaitForSeconds( time );

        // Runs time seconds after the bubble was shown.
        FENNOVO.GUIManager.m_Instance.RemoveDialogBubble(bubble);
    }

    public FENNOVO.DialogueBubble FairySaid( string text, float time = 3f )
    {
        return ShowAndRemoveMessage(LocalizationManager.GetLocalization( text ), time, true);
    }

    public FENNOVO.DialogueBubble ShowAndRemoveMessage(string text, float time, bool remove = true)
    {
        FENNOVO.DialogueBubble bubble = FENNOVO.GUIManager.m_Instance.ShowDialogBubble(this, text);
        // With remove false the bubble stays up and the caller owns removing it.
        if (remove)
        {
            StartCoroutine(WaitForBubble(bubble, time));
        }
        return bubble;
    }

    public FENNOVO.DialogueBubble SayHello( bool removeMessage, bool changeName = true )
    {
        string message;
        if ( changeName )
        {
            message = LocalizationManager.GetLocalization( "tut_f_name4" );
        }
        else
        {
            message = LocalizationManager.GetLocalization( "tut_f_name3" );
        }


        // Replaces the [name] placeholder in the localized text with the landlord player's name.
        message = message.Replace( "[name]", m_MyGameManager.m_LandLord.m_PlayerName );

        return ShowAndRemoveMessage( message, 3f, removeMessage );
    }

    IEnumerator SayMessages(string messages)
    {
        // Keys are comma-separated and not trimmed. Each bubble lasts 7 s and the next appears at
        // 7.5 s, so "a,b" shows a at 0 s and b at 7.5 s.
        string[] mes = messages.Split(',');
        foreach (string s in mes)
        {
            ShowAndRemoveMessage( LocalizationManager.GetLocalization( s ), 7f, true );
            yield return new WaitForSeconds( 7.5f );
        }
    }

    public void SaySequenceOfMessages(string messages)
    {
        StartCoroutine(SayMessages(messages));
    }

    #endregion
}
