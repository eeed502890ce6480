/*
 * Runs one fighter each frame as a state machine (grounded, aerial, flailing, helpless, ledge
 * grab, down, respawn, prematch, dead), turning stick and button input into Rigidbody2D velocity
 * and gravity changes. DoUpdate is the per-frame pipeline. It tracks the ground and platform
 * velocity, steps the AI, drains or refills the shield, handles manual flailing, and counts down
 * hitstun lockout. It then picks gravity for the state, runs that state's movement method and
 * advances the current ability coroutine one step. Collision callbacks set GROUND_BELOW through
 * Land, Hit applies knockback or shield effects, and LateUpdate picks the physics layer from the
 * state this leaves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Things a hit can be applied to. Hit returns whether the hit took effect.
/// </summary>
public interface CanHit
{
	Collider2D Hitbox ();
  Vector2 Ass();

	MoveStats GetMoveStats ();
	Rigidbody2D Rig ();
	bool Hit (Hit h);
}

public class Fighter : MonoBehaviour, CanHit
{

  /// <summary>
  /// Every live fighter. Awake purges destroyed entries and Die walks this list to tell the others
  /// about a death.
  /// </summary>
  public static List<Fighter> ALL_FIGHTERS = new List<Fighter>();
  /// <summary>
  /// Set only while one of this fighter's Update, LateUpdate or FixedUpdate bodies runs, and null
  /// otherwise, so code called from there can find the fighter being updated.
  /// </summary>
  public static Fighter CURRENT_UPDATE_FIGHTER = null;


  public int player = 1; //Launchpad is 0
  public Color myColor = Color.cyan;
	public State currentState = State.Prematch;
  private MoveSet moveSet;

	public int skin = 0;

	public float damage = 0;
	public float shieldAmount = 1f;
  public Vector2 direction = new Vector2(-1f, 0f);
  private bool midairJumpRemaining = true;
	public Ledge grabbed = null;
  public float lockoutTimer = 0f; //hitstun and ledge grab use this
  /// <summary>
  /// Lockout given by the next manual flail. It starts at 0.25, grows by lb_lockoutAdd with each
  /// flail, and is put back to lb_baselockout on any frame with ground below.
  /// </summary>
  private float lblockout = 0.25f;
  private float lb_baselockout = 0.35f;
  private float lb_lockoutAdd = 0.45f;
  static public readonly float MAX_LAUNCH_VELOCITY = 50f;
  static public readonly float MAX_LAUNCH_VELOCITY_ADDITION = 20f;
	public bool shielding = false;
  /// <summary>
  /// Power-shield window in seconds. It is only cleared to zero while grounded and not shielding,
  /// so a held ground shield drives it negative, and Hit then treats the block as an ordinary
  /// deflect.
  /// </summary>
  private float power_shield_t = 0f;
  /// <summary>
  /// Pushes from outside are added here; DoUpdate moves them into overlap_add, which SetXV and
  /// SetYV add once and then clear per axis.
  /// </summary>
  public Vector2 shove = Vector2.zero;
  private float time_locked_out = 0f;

  private Collider2D col;
  /// <summary>
  /// Offset from the transform to the collider's lower edge, with x zeroed. Ass adds it to the
  /// position and it places landing and jump effects.
  /// </summary>
  private Vector2 ass = Vector3.zero;

	private MoveStats stats = new MoveStats();

  private float noclip_stage_timer = 0f;

  private Vector3 ledgeGrabPoint = Vector3.zero;

  [HideInInspector]
  public bool ability_canGrabLedge = false;

  [HideInInspector]
  public StatusDrawer statusDrawer;

  /// <summary>
  /// True from Land until the fighter jumps, is hit into lockout, or moves vertically faster than
  /// 0.4.
  /// </summary>
  private bool GROUND_BELOW;

  private float jumpHoldRemaining;
  private float floatRemaining;

  private float spawnTimer = 0f;
  private float lastGroundVelocity;
  private Vector2 ground_velocity = Vector2.zero;
  /// <summary>
  /// True until a float begins. After that the float keeps going even while rising, as long as A
  /// stays held.
  /// </summary>
  private bool preFloat = true;

  [HideInInspector]
  public ModularAI ai;

	private SpriteRenderer sr;
	private Rigidbody2D rig;
  [HideInInspector]
  public bool hiding;
  [HideInInspector]
  public Vector2 hiding_position_for_cam;
	private IEnumerator currentAbility;
  private bool ability_overrideMovement = false;
  private bool ability_canWhileLockedOut = false;
  private bool ability_cancelable = false;
	private bool manually_flailing = false;
  public float timeDead = 0f;

  private Vector2 aerialshieldv = Vector2.zero;

  /// <summary>
  /// Accumulated shove, used up axis by axis by the next SetXV and SetYV.
  /// </summary>
  private Vector2 overlap_add;
  private Transform current_ground;
  private Collider2D current_ground_col;
  private Transform prev_ground;
  private Vector3 prev_ground_pos;

  public Collider2D Hitbox () {
    return col;
  }

  public Vector2 Ass () {
    return (Vector2)transform.position + ass;
  }

	public MoveStats GetMoveStats ()
	{
		return stats;
	}

  public Rigidbody2D Rig () {
    return rig;
  }

	private void Awake ()
	{
                // Comparing a destroyed Unity object to null is true, so this drops fighters from
                // earlier scenes before new ones register in Start.
                Fighter.ALL_FIGHTERS.RemoveAll(f => f == null);
		rig = GetComponent<Rigidbody2D> ();
		sr = GetComponentInChildren<SpriteRenderer> ();

    // offset.y minus half the bounds height gives the collider's bottom relative to the transform.
    ass = GetComponent<Collider2D> ().offset - (Vector2)GetComponent<Collider2D>().bounds.size / 2f;
    ass.x = 0f;

    col = GetComponent<Collider2D> ();

    moveSet = GetComponent<MoveSet> ();

    // A child named LedgeGrab sets the hang point. Without one, it falls back to the collider's
    // top-left corner shifted 0.05 further left.
    if (transform.Find ("LedgeGrab") != null)
    {
      ledgeGrabPoint = transform.Find ("LedgeGrab").transform.localPosition;
    }
    else if (col != null)
    {
      ledgeGrabPoint = new Vector2 (-col.bounds.extents.x, col.bounds.extents.y) + new Vector2(-0.05f, 0f);
    }
	}

  private void Start () {
    ALL_FIGHTERS.Add(this);
    FirstSpawn();

    var shover = Instantiate(Resources.Load<GameObject>("Shover"));
    shover.transform.parent = transform;
    shover.transform.localPosition = Vector3.zero;

    // CPU fighters get a ModularAI here; DoUpdate also creates one lazily if player control
    // becomes CPU later.
    if (JoystickManager.PlayerIsCPU(player) && ai == null) {
      ai = new ModularAI();
      ai.parent = this;
      moveSet.InformAI();
    }

		// A FighterTag is only created when FFF.tags has text for this player.
		if (FFF.tags[player].Length > 0)
		{
			FTools.Create("FighterTag").GetComponent<FighterTag>().parent = this;
		}
  }

  public Vector2 PosForCam () {
    if (hiding) {
      return hiding_position_for_cam;
    }
    return transform.position;
  }

  /// <summary>
  /// Clears damage, lockout, velocity and ground state, and cancels any running ability through
  /// MoveSet so no coroutine outlives the reset.
  /// </summary>
  public void Reset()
  {
    GROUND_BELOW = false;
    damage = 0;

    GetComponent<MoveSet> ().Reset ();

    lockoutTimer = 0f;
    rig.velocity = Vector2.zero;
    if (currentAbility != null)
    {
      GetComponent<MoveSet> ().CancelMove ();
      currentAbility = null;
      ability_overrideMovement = false;
    }
    lastGroundVelocity = 0f;
  }

  public void Spawn()
  {
    Reset();
    currentState = State.Respawn;
    // RespawnUpdate counts this down; the fighter floats freely until it runs out or the player
    // acts.
    spawnTimer = 4f;
  }

	public void FirstSpawn()
	{
		Reset();
		currentState = State.Prematch;
	}

  public bool Dead () {
    return currentState == State.Dead;
  }

  public bool UsingAbility () {
    return currentAbility != null;
  }

  //Returns if the ability could be executed or not
  public bool SetAbilityRtn (IEnumerator ability, bool overrideMovement = false, bool cancelable = false, bool canWhileLockedout = false) {
    // Rejected while helpless, shielding, already running an ability, or locked out unless the
    // caller allows that. On rejection nothing is changed.
    if (Helpless() || ((lockoutTimer > 0f && !canWhileLockedout) || shielding) || currentAbility != null) {
      return false;
    }

    currentAbility = ability;
    ability_overrideMovement = overrideMovement;
    ability_cancelable = cancelable;
    ability_canWhileLockedOut = canWhileLockedout;
    return true;
  }

  //Returns if the ability could be canceled or not
  public bool TryCancel (bool becauseLockout = false) {
    // Lockout-driven cancels from DoUpdate skip the helpless and lockout checks so hitstun can
    // interrupt a cancelable move.
    if (!becauseLockout) {
      if (Helpless() || lockoutTimer > 0f) {
        return false;
      }
    }

    if (ability_cancelable && currentAbility != null) {
      GetComponent<MoveSet> ().CancelMove ();
      currentAbility = null;
      return true;
    }
    return false;
  }

  //left: from the perspective of the fighter if it were facing left. if right is being touched and left is the argument
	public bool CheckGround(bool left = false, float radius = 0f, float dist = 200f) //200: arbitrary value for cast
	{
    // The probe is moved sideways by radius, mirrored when left is set. A circle of radius 1 is
    // then cast down dist units against the stage mask, and any collider hit counts as ground.
    float distFactor = radius;
		if (left)
		{
      distFactor = -distFactor;
		}
		Vector2 source = transform.position + new Vector3(distFactor, 0f, 0f);
    Vector2 sink = source + Vector2.down * dist;
		return Physics2D.CircleCast(source, 1f, sink - source, (sink - source).magnitude, FTools.StageMask()).collider != null;
	}

	public bool HasAnotherJump()
	{
		return this.midairJumpRemaining;
	}

	public float JumpHoldRemaining()
	{
		return this.jumpHoldRemaining;
	}

	public IEnumerator GetCurrentAbility()
	{
		return currentAbility;
	}

	public string GetCurrentAbilityButton()
	{
		if (currentAbility == null)
		{
			return "";
		}
		return moveSet.LastAbility();
	}

	public void BeginOverridingMovement (bool b) {
		ability_overrideMovement = b;
	}

	public bool ManuallyFlailing()
	{
		return manually_flailing;
	}

	private void Update ()
	{
    CURRENT_UPDATE_FIGHTER = this;
    DoUpdate();
    CURRENT_UPDATE_FIGHTER = null;
  }

  /// <summary>
  /// The order matters. Ground tracking runs before the Dead return, shield and flail input before
  /// physics, and lockout handling before the state's movement method. The ability steps last so it
  /// can override what movement set this frame.
  /// </summary>
  private void DoUpdate () {
		if (FFF.PAUSE)
		{
			return;
		}
		if (FFF.PREMATCH)
		{
			return;
		}
    if (!GROUND_BELOW) {
      current_ground = null;
    }
    else {
      // Landing puts the manual-flail lockout back to its base value, so flail spam only escalates
      // while airborne.
      lblockout = lb_baselockout;
    }

    if (current_ground == null) {
      current_ground_col = null;
    }

		if (this.currentState == Fighter.State.Grounded)
		{
			if (!shielding) power_shield_t = 0f;

      // On the first grounded frame on a new surface only prev_ground changes and ground_velocity
      // keeps its old value. A MovingPlatform's velocity is read from the next frame on.
      if (current_ground != prev_ground) {
        prev_ground = current_ground;
      }
      else if (current_ground != null) {
        var m = current_ground.GetComponent<MovingPlatform>();
        if (m == null) {
          ground_velocity = Vector2.zero;
        }
        else {
          ground_velocity = m.velocity;
        }
      }

      if (current_ground != null) {
        prev_ground_pos = current_ground.position;
      }
		}
    else {
      ground_velocity = Vector2.zero;
      prev_ground = null;
    }

		if (this.currentState == Fighter.State.Dead)
		{
			return;
		}

    if (JoystickManager.PlayerIsCPU(player))
    {
      if (ai == null)
      {
        ai = new ModularAI();
        ai.parent = this;
        moveSet.InformAI();
      }
      ai.DoUpdate();
    }

  	if (this.shielding && currentState != State.Grounded && currentState != State.Aerial && currentState != State.Flailing)
  	{
  		this.shielding = false;
  	}
  	if (shielding)
  	{
      // Drains shieldDrain per second while held and refills at 1.5 times that rate. Example: with
      // shieldDrain 0.5 a full shield lasts 2 seconds and refills from empty in about 1.33.
      shieldAmount -= Time.deltaTime * stats.shieldDrain;

      if (shieldAmount < 0f)
      {
        shieldAmount = 0f;
        // ShieldBreak leaves the shield at -0.35, so it has to regenerate back above zero before
        // any state's RB check allows shielding again.
        ShieldBreak();
      }
  	}
  	else
  	{
  		shieldAmount +=  Time.deltaTime * stats.shieldDrain * 1.5f;

      if (shieldAmount > 1f)
      {
        shieldAmount = 1f;
      }
  	}

    //activate hitstun
  	if (this.currentAbility == null && !this.manually_flailing && !this.moveSet.lb_override && Controls.ButtonDown("LB", this.player))
  	{
  		this.manually_flailing = true;
  		this.currentState = State.Flailing;

      // Lockout is raised to lblockout but never lowered. Example from the ground: first flail
      // gives 0.35 and sets lblockout to 0.8, and a second airborne flail gives 0.8 and sets it to
      // 1.25.
      if (lockoutTimer < lblockout)
      {
        lockoutTimer = lblockout;
      }

      lblockout += lb_lockoutAdd;

      rig.velocity += Controls.LStick(player) * 4f;
  	}
  	if (currentState != State.Flailing)
  	{
  		manually_flailing = false;
  	}

    overlap_add += shove;
    shove = Vector2.zero;
		PhysicsStateUpdate();

		//Hitstun & ledge grab

    lockoutTimer -= Time.deltaTime;
    if (lockoutTimer <= 0f) {
      time_locked_out = 0f;
    }
    else {
      time_locked_out += Time.deltaTime;
    }
    // Hitstun is capped at half a second once ground is below.
    if (GROUND_BELOW && lockoutTimer > 0.5f) {
      lockoutTimer = 0.5f;
    }

		// During lockout the method returns early and no state movement runs. A cancelable ability
		// that is not allowed during lockout is cancelled; otherwise the ability keeps stepping.
		// Gravity is cut to 0.45, horizontal drift is weak, and a ledge hold is dropped.
		if (lockoutTimer > 0f) //super low priority
		{
      if (!ability_canWhileLockedOut && ability_cancelable) {
        TryCancel(true);
      }
			else if (currentAbility != null && !currentAbility.MoveNext()) {
        currentAbility = null;
        ability_overrideMovement = false;
        if (currentState != State.Helpless && currentState != State.Flailing) {
          if (GROUND_BELOW) {
            currentState = State.Grounded;
          }
          else {
            currentState = State.Aerial;
          }
        }
      }
      rig.gravityScale = stats.gravity * 0.45f;
      Control_MoveHorizontal(stats.aerialDash * 0.25f, stats.dash_acceleration * 0.7f, 0f);
			if (currentState == State.LedgeGrab)
			{
        grabbed = null;
				currentState = State.Aerial;
			}

			return;
		}
		lockoutTimer = 0f;
    if (moveSet.remove_fighter_control)
    {
      return;
    }
    rig.isKinematic = false;

    //Turns out, overriding control while in midair will not work (velocity won't update until next fixedupdate, kinematics are too much of an unintuitive workaround), so continue without
		switch (currentState)
		{
      case State.LedgeGrab:
        rig.gravityScale = stats.gravity * 0f;
        rig.isKinematic = true;
        break;
      case State.Flailing:
        rig.gravityScale = stats.gravity * 0.35f;
        break;
      case State.Helpless:
        rig.gravityScale = stats.gravity * 0.7f;
        break;
      case State.Prematch:
        rig.gravityScale = stats.gravity * 1f;
        break;
      case State.Respawn:
        rig.gravityScale = stats.gravity * 0f;
        break;
      default:
        rig.gravityScale = stats.gravity * 1f;
        break;
		}
    // Starting an ability ends flailing or lying down, so the ability runs from a normal aerial or
    // grounded state.
    if (currentState == State.Flailing && currentAbility != null) {
      currentState = State.Aerial;
    }
    if (currentState == State.Down && currentAbility != null) {
      currentState = State.Grounded;
    }

    // An ability with overrideMovement skips the state movement methods, and gravity is zeroed so
    // it controls the motion alone.
    if (currentAbility == null || !ability_overrideMovement)
    {
      MoveUpdate();
    }
    else
    {
      //still gotta do this!
      rig.gravityScale = stats.gravity * 0f;
    }

    if (currentAbility != null)
    {
      // Each frame advances the ability coroutine by one yield. When it finishes, the state falls
      // back to Grounded or Aerial by GROUND_BELOW, but Helpless or Flailing set during the move
      // are kept.
      if (!currentAbility.MoveNext())
      {
        currentAbility = null;
        ability_overrideMovement = false;
        if (currentState != State.Helpless && currentState != State.Flailing) {
          if (GROUND_BELOW){
            currentState = State.Grounded;
          }
          else {
            currentState = State.Aerial;
          }
        }

      }
      else if (ability_overrideMovement) {
        // Clearing this while the ability steers stops ground momentum from carrying into aerial
        // control once the ability ends.
        lastGroundVelocity = 0;
      }
    }
	}

	//Determining layer should be done in LateUpdate.
	private void LateUpdate () {
    CURRENT_UPDATE_FIGHTER = this;
    DoLateUpdate();
    CURRENT_UPDATE_FIGHTER = null;
  }

  private void DoLateUpdate () {
		if (FFF.PAUSE)
		{
			return;
		}

    // For a short time after a ledge jump the fighter sits on the NoclipStageFighter layer and no
    // other layer rule is applied.
    if (noclip_stage_timer > 0f)
    {
      noclip_stage_timer -= Time.deltaTime;
      gameObject.layer = LayerMask.NameToLayer ("NoclipStageFighter");
      return;
    }

    //This is only used when moving upward, meaning a jump is happening
    //...or the down key is held off of a passthrough tile.
    if (rig.velocity.y > 0.05f || ((currentAbility == null) && (Controls.ButtonHold ("A", player) || Controls.LStick (player).y < -0.8f)))
    {
      gameObject.layer = LayerMask.NameToLayer("PassThroughFighter");
    }
    else
    {
      gameObject.layer = LayerMask.NameToLayer("Fighter");
    }
	}

	//State changes related to game physics
	private void PhysicsStateUpdate()
	{
		// Any real vertical speed means the fighter left the ground; Touch sets it again on
		// landing.
		if (Mathf.Abs(rig.velocity.y) > 0.4f)
		{
			GROUND_BELOW = false;
		}
	}

  public void ResetGravityScale()
  {
		rig.gravityScale = stats.gravity * 1f;
  }

	//Physics-based movement updates, involving velocity
	private void MoveUpdate()
	{

		switch (currentState)
		{
		  case State.LedgeGrab:
			  LedgeGrabUpdate();
			  break;
      case State.Respawn:
        RespawnUpdate();
        break;
      case State.Flailing:
        FlailingUpdate();
        break;
      case State.Helpless:
        HelplessUpdate();
        break;
			case State.Grounded:
				GroundUpdate();
				break;
      case State.Down:
        DownUpdate();
        break;
			case State.Aerial:
				AerialUpdate();
				break;
      case State.Prematch:
        PrematchUpdate();
        break;
        case State.Dead:
        break;
		}
	}

  private void RespawnUpdate () {
    // Free movement in both axes at up to 15; gravity is zero in this state.
    Control_MoveHorizontal(15f, stats.dash_acceleration * 1.3f);
    Control_MoveVertical(15f, 50f);

    spawnTimer -= Time.deltaTime;
    // Respawn ends on timeout, when an ability starts, or on an X, B or Y press.
    if (spawnTimer <= 0f || currentAbility != null || Controls.ButtonDown("X", player) || Controls.ButtonDown("B", player) || Controls.ButtonDown("Y", player)) {
      spawnTimer = 0f;
      currentState = State.Aerial;
    }
  }

	private void FlailingUpdate()
	{
    // Flailing ends on ground contact unless the fighter is still moving vertically at 20 or more.
    if (GROUND_BELOW && Mathf.Abs (rig.velocity.y) < 20f)
    {
      currentState = State.Grounded;
    }

    // Same air shield as AerialUpdate. It freezes the fighter for up to 0.2 seconds, and releasing
    // RB or the timer running out leaves it helpless with gravity 1 and no velocity.
    if (!moveSet.rb_override && Controls.ButtonDown("RB", player) && shieldAmount > 0f)
    {
      power_shield_t = 0.2f;
      shielding = true;
      aerialshieldv = Vector2.zero;
      rig.velocity = aerialshieldv;
      rig.gravityScale = 0f;
      return;
    }
    else if (shielding && power_shield_t > 0f) {
      rig.velocity = aerialshieldv;
      rig.gravityScale = 0f;

      power_shield_t -= Time.deltaTime;
      if (!Controls.ButtonHold("RB", player) || power_shield_t <= 0f) {
        shielding = false;
        MakeHelpless();
        rig.gravityScale = 1f;
        rig.velocity = Vector2.zero;
      }
      else {
        return;
      }
    }

    if (Controls.ButtonDown("A", player))
    {
      TryJump();
    }
    Control_MoveHorizontal(stats.aerialDash * 0.85f, stats.dash_acceleration);
	}
	/// <summary>
	/// Helpless fighters keep only weak horizontal drift and leave the state on landing.
	/// </summary>
	private void HelplessUpdate()
	{
    if (GROUND_BELOW)
    {
      currentState = State.Grounded;
    }
		Control_MoveHorizontal(stats.aerialDash * 0.3f, stats.dash_acceleration * 1.3f);
	}
	private void LedgeGrabUpdate()
	{
    // A running ability, a lost ledge, or any LB input drops the hold; movement stops either way.
    if (currentAbility != null)
    {
      grabbed = null;
      currentState = State.Aerial;
    }
    if (grabbed == null)
    {
      currentState = State.Aerial;
    }
    rig.velocity = Vector2.zero;

    if (!moveSet.lb_override && Controls.ButtonAtAll("LB", player))
    {
      currentState = State.Aerial;
      grabbed = null;
    }

    if (grabbed != null)
    {
      // The fighter faces away from the ledge's side, and the hang point's x is mirrored to match
      // the flip.
      if (grabbed.rightSide)
      {
        direction = Vector2.left;
        sr.flipX = false;
      }
      else
      {
        direction = Vector2.right;
        sr.flipX = true;
      }
    }
    else
    {
      return;
    }

    Vector2 to = ledgeGrabPoint;
    if (sr.flipX)
    {
      to.x = -to.x;
    }

    // The position is pinned each frame so the ledge point meets the hang point; gravity and
    // kinematic mode are set in DoUpdate.
    transform.position = grabbed.transform.position - (Vector3)to;
    midairJumpRemaining = true;
    if (Controls.ButtonDown ("A", player))
    {
      lastGroundVelocity = 0;
      TryJump();
    }
    else if (Controls.LStick(player).y < -0.8f) {
      currentState = State.Aerial;
      grabbed = null;
    }
	}
	private void GroundUpdate()
	{
    if (!GROUND_BELOW)
    {
      currentState = State.Aerial;
    }

		// Ground contact refreshes the midair jump every frame.
		midairJumpRemaining = true;

    // Raising a ground shield costs 0.1 shield and opens a 0.3-second power-shield window. While
    // RB is held the method returns early, so the fighter cannot walk or jump.
    if (!moveSet.rb_override && Controls.ButtonDown("RB", player) && shieldAmount > 0f)
    {
      shielding = true;
      power_shield_t = 0.3f;
      shieldAmount -= 0.1f;
      return;
    }
    else if (shielding) {
      power_shield_t -= Time.deltaTime;
      if (!Controls.ButtonHold("RB", player)) {
        shielding = false;
      }
      else {
        return;
      }
    }

    shielding = false;

    Control_MoveHorizontal(stats.dash, 800);

    // Stored ground speed becomes the starting momentum for AerialUpdate after leaving the ground.
    lastGroundVelocity = rig.velocity.x;

    if (Controls.ButtonDown("A", player))
    {
      TryJump();
    }
	}
  private void DownUpdate()
  {
    midairJumpRemaining = true;

    if (Controls.ButtonDown("A", player))
    {
      TryJump();
    }
  }
	private void AerialUpdate()
	{
    if (GROUND_BELOW)
    {
      currentState = State.Grounded;
    }

    if (!moveSet.rb_override && Controls.ButtonDown("RB", player) && shieldAmount > 0f)
    {
      power_shield_t = 0.2f;
      shielding = true;
      aerialshieldv = Vector2.zero;
      rig.velocity = aerialshieldv;
      rig.gravityScale = 0f;
      return;
    }
    else if (shielding && power_shield_t > 0f) {
      rig.velocity = aerialshieldv;
      rig.gravityScale = 0f;

      power_shield_t -= Time.deltaTime;
      if (!Controls.ButtonHold("RB", player) || power_shield_t <= 0f) {
        shielding = false;
        MakeHelpless();
        rig.gravityScale = 1f;
        rig.velocity = Vector2.zero;
      }
      else {
        return;
      }
    }

    shielding = false;

		if (Controls.ButtonDown("A", player))
		{
			TryJump();
		}

    // Top speed is the larger of aerialDash and the carried ground speed, centred on that speed.
    // Example: leaving the ground at 12 with aerialDash 8 allows up to 12 with no stick input; the
    // carried speed then decays toward 0 by 20 per second.
    Control_MoveHorizontal(Mathf.Max (stats.aerialDash, Mathf.Abs (lastGroundVelocity)), stats.dash_acceleration, lastGroundVelocity);
    lastGroundVelocity = FTools.FloatMoveToward(lastGroundVelocity, 0, Time.deltaTime * 20f); //This is a dangerous line of code that somehow deals with aerial stuff. Don't remember how, don't want to touch it.

		if (Controls.ButtonHold("A", player))
		{
			// While A is held, vertical speed stays at stats.jump until jumpHoldRemaining runs
			// out.
			if (jumpHoldRemaining > 0)
			{
        preFloat = true;
        jumpHoldRemaining -= Time.deltaTime;
        SetYV(stats.jump);
      }
      else if (floatRemaining > 0 && (rig.velocity.y < 0.05f || !preFloat)) {
        preFloat = false;
        lastGroundVelocity = 0f;
        Control_MoveHorizontal(stats.aerialDash, stats.dash_acceleration * 1.3f, lastGroundVelocity);
        floatRemaining -= Time.deltaTime;

        if (stats.float_upDown == 0f) {
          SetYV(0f);
        }
        else {
          Control_MoveVertical(stats.float_upDown, 50f);
        }
        rig.gravityScale = stats.gravity * 0f;
      }
		}
    else {
      // Releasing A ends the hold for this jump and enables fast fall.
      jumpHoldRemaining = 0f;
      Control_MoveFastFall();
    }
	}

  private void PrematchUpdate()
  {
    if (!FFF.PREMATCH)
    {
      currentState = State.Grounded;
    }
  }

  private void TryJump()
  {
    // Grounded and ledge jumps are always allowed; otherwise the midair jump is spent.
    if (currentState == State.Grounded || midairJumpRemaining || currentState == State.LedgeGrab)
    {
      jumpHoldRemaining = stats.jumpHold;
      floatRemaining = stats.floatTime;
      preFloat = true;
      grabbed = null;

			if (FTools.BadVector3(ground_velocity))
			{
				ground_velocity = Vector2.zero;
			}

      // The platform's velocity is added to the launch and to the carried momentum, so a jump off
      // a moving platform keeps its motion.
      lastGroundVelocity += ground_velocity.x;
      Debug.Log(ground_velocity);
      rig.velocity += ground_velocity;
      GROUND_BELOW = false;

      if (currentState != State.Grounded && currentState != State.LedgeGrab) //midair jump shenanigans
      {
        // A midair jump sets x velocity to the average of the stick target and the current speed.
        // Example: stick 1, aerialDash 8, current x 2 gives 5.
        float stickVelocity = Controls.LStick(player).x * stats.aerialDash * 1f;
        lastGroundVelocity = ((stickVelocity) + rig.velocity.x) * 0.5f;
        SetXV(lastGroundVelocity);
        midairJumpRemaining = false;
        moveSet.Jump(true);
        Debug.Log(stats.midair_jump_multiplier);
        // A zero multiplier gives no upward boost and also removes jump hold for this jump.
        if (stats.midair_jump_multiplier != 0f) {
          SetYV(stats.jump * stats.midair_jump_multiplier);
        }
        else {
          jumpHoldRemaining = 0f;
        }
      }
      else
      {
        SetYV(stats.jump);
        moveSet.Jump(false);
      }

      if (currentState == State.LedgeGrab)
      {
        // A ledge jump gets 0.1 seconds on the noclip layer so it can rise through the stage.
        noclip_stage_timer = 0.1f;
      }
      currentState = State.Aerial;

      GROUND_BELOW = false;

      FTools.Create("Effects/Land").transform.position = transform.position + (Vector3)ass;
    }

  }

  public bool TryGrab(Ledge l) {
    if (grabbed != null) {
      return false;
    }
    // A ledge can only be grabbed from Aerial or Helpless with no ability running, no lockout, and
    // no ledge already held.
    if (currentState == State.Aerial || currentState == State.Helpless) {
      if (currentAbility == null && lockoutTimer <= 0f) {
        grabbed = l;
        currentState = State.LedgeGrab;
        rig.MovePosition(l.transform.position);
        FTools.PlaySound("grab0", 0.4f);
        FTools.Create("Effects/Grab").transform.position = l.transform.position;
        return true;
      }
    }
    return false;
  }

  public void Die()
  {
    moveSet.Die();
    // Every other non-null fighter is told about the death through its MoveSet.
    for (int i = 0; i < ALL_FIGHTERS.Count; i++) {
      if (ALL_FIGHTERS[i] != null && ALL_FIGHTERS[i] != this) {
        ALL_FIGHTERS[i].ReportDeath(this);
      }
    }

		timeDead = 0f;

    if (currentAbility != null)
    {
      GetComponent<MoveSet>().CancelMove();
    }
		damage = 0f;
    // Deactivating the object stops its Update calls until it is re-enabled; FFF.Death is told
    // last.
    this.gameObject.SetActive(false);

    currentState = State.Dead;
    FFF.Death(this);
  }

	public void ReportDeath (Fighter other) {
		moveSet.ReportDeath(other);
	}

	//max: up to, magnitude, of change
  //acc: any acceleration
  public void Control_MoveHorizontal (float max, float acc = -1f, float median = 0f)
  {
  	// Stick magnitude is rounded up to quarter steps. Example: x = -0.3 gives ceil(1.2) / 4 = 0.5,
  	// negated to -0.5, then scaled by max.
  	float lr = Mathf.Ceil(Mathf.Abs(Controls.LStick(player).x) * 4f) / 4;
  	if (Controls.LStick(player).x < 0f)
  	{
  		lr = -lr;
  	}
    lr *= max;
    // direction follows raw intent, so Right reflects the stick plus median even when the speed is
    // clamped.
    direction = new Vector2(median + lr, 0f);
    float magnitude = median + lr;
    // Example: median 3, max 10, full stick gives 13, clamped to 10. A negative acc sets the speed
    // at once; otherwise it moves toward the target at acc units per second.
    magnitude = Mathf.Clamp(magnitude, -max, max);
    if (acc < 0)
    {
      SetXV (magnitude);
    }
    else
    {
      SetXV (FTools.FloatMoveToward(rig.velocity.x, magnitude, acc * Time.deltaTime));
    }
  }
  public void Control_MoveVertical (float max, float acc = -1f)
  {
  	// Same quarter-step rounding as Control_MoveHorizontal, with no median or clamp.
  	float lr = Mathf.Ceil(Mathf.Abs(Controls.LStick(player).y) * 4f) / 4;
  	if (Controls.LStick(player).y < 0f)
  	{
  		lr = -lr;
  	}
    if (acc < 0)
    {
      SetYV (lr * max);
    }
    else
    {
      SetYV (FTools.FloatMoveToward(rig.velocity.y, lr * max, acc * Time.deltaTime));
    }
  }

  public void Control_MoveFastFall()
  {
    float gr = rig.gravityScale;

    float stick = Controls.LStick(player).y;
    if (stick < 0 && this.stats.canFastFall)
    {
      stick = -stick;
      stick = Mathf.Clamp(stick, 0f, 1f);
      // Adds up to twice the current gravity scale. Example: gravity 2 with the stick at -0.5
      // gives 2 + 2 × 0.5 × 2 = 4.
      rig.gravityScale += gr * (stick) * 2f;
    }
  }

  public bool Hit(Hit h)
  {
    if (this.currentState == State.Respawn)
    {
      return false;
    }
    // Blends the hit's fixed direction with the direction away from the hit's position.
    // radialPortion 0 uses only h.direction, and 1 points straight away from the hitbox.
    Vector2 direction = h.direction.normalized * (1f - h.radialPortion) + ((Vector2)(transform.position - h.transform.position)).normalized * (h.radialPortion);

				if (shielding && shieldAmount > 0)
				{
          // Only a grounded shield loses shield from hits. Example: 10 damage with shieldHealth 5
          // removes 1.4, which breaks even a full shield.
          if (currentState != State.Aerial && currentState != State.Flailing) {
            this.shieldAmount -= h.damage * 0.7f / this.stats.shieldHealth;
          }

          if (shieldAmount <= 0f)
          {
            ShieldBreak(direction);
						shielding = false;
          }

					statusDrawer.ShieldHit();
        	Vector3 shieldEffectPos =  ((Vector2)transform.position + (Vector2)h.transform.position) / 2f;
        	shieldEffectPos.z = transform.position.z - 0.1f;
					Instantiate (Resources.Load<GameObject>("Effects/SmallHit"), shieldEffectPos, Quaternion.identity);

					Instantiate (Resources.Load<GameObject>("Effects/SmallHit"), transform.position + new Vector3(0f, 0f, -0.2f), Quaternion.identity);

          MainCameraPivot.shake = (h.damage * 0.0012f) + 0.1f;
          FTools.PlaySound ("shield0", 0.4f);
          FTools.PlaySound ("absorb", 0.4f);
          // While the window is not negative the block counts as a power shield: the deflect is
          // flagged false, the window reopens for 0.2 seconds and the shield is refilled.
          if (power_shield_t >= 0f)
          {
        	  h.ShieldDeflect (false, this);
				    this.power_shield_t = 0.2f;
					  this.shieldAmount = 1f;
          }
          else
          {
					  h.ShieldDeflect (true, this);
          }

					return true;
				}

 			 	// Knockback grows with accumulated damage. Example: power 10, basePowerMult 1,
 			 	// scaling 1 at 50 damage gives 15.
 			 	float power = h.power * (h.basePowerMult + h.scaling * (damage / 100f));
  			damage += h.damage * this.stats.hurt_multiplier;
  			FTools.PlaySound ("hit" + UnityEngine.Random.Range(1, 4), 0.4f);

				if (GROUND_BELOW)
				{
					// A small upward nudge when grounded lifts the fighter off the floor so the
					// launch is not absorbed by ground contact.
					rig.MovePosition(rig.position + new Vector2(0f, 0.04f + power * 0.003f));
				}
        this.rig.velocity = (direction * power) * 4.5f;
        rig.velocity *= stats.throw_multiplier;
        MainCameraPivot.shake =  Mathf.Sqrt (power) * 0.1f;

        // The speed cap uses damage after this hit's damage has been added. Example: at 60 damage
        // the cap is 50 + 20 × 0.6 = 62, so a launch of 15 × 4.5 = 67.5 is cut to 62.
        float MLV = Fighter.MAX_LAUNCH_VELOCITY + Fighter.MAX_LAUNCH_VELOCITY_ADDITION * (damage/100f);
				if (rig.velocity.magnitude > MLV)
				{
					rig.velocity = rig.velocity.normalized * (MLV);
				}

				// Example: power 15 with throw_multiplier 1 gives 15 × 1.4 / 17 ≈ 1.24 seconds,
				// under the 1.3 cap, so the fighter starts flailing.
				lockoutTimer = (power * 1.4f * stats.throw_multiplier) / 17f;
        lockoutTimer = Mathf.Min(lockoutTimer, 1.3f);

				FFF.ScreenFreeze(Mathf.Min(0.15f * power * 0.07f, 0.85f));

				if (power > 5)
				{
					GameObject go = FTools.Create("Effects/GreatImpact");
					go.transform.position = (transform.position + h.transform.position) / 2f;
					go.transform.up = direction;
					go.transform.localScale *= power / 10f;
				}

				manually_flailing = false;

        Vector3 hitEffectPos =  ((Vector2)transform.position + (Vector2)h.transform.position) / 2f;
        hitEffectPos.z = transform.position.z - 0.1f;
				Instantiate (Resources.Load<GameObject>("Effects/MediumHit"), hitEffectPos, Quaternion.identity);
        if (currentState == State.Helpless)
        {
          currentState = State.Aerial;
        }

        // Over 0.5 seconds of lockout puts the fighter into Flailing; shorter lockout leaves it
        // Aerial. Both clear ground contact so the launch is not undone by landing.
        if (lockoutTimer > 0.5f)
        {
					this.currentState = State.Flailing;
					GROUND_BELOW = false;
        }
        else if (lockoutTimer > 0f)
        {
          currentState = State.Aerial;
					GROUND_BELOW = false;
        }
				return true;
	}

  private void FixedUpdate () {
    CURRENT_UPDATE_FIGHTER = this;
    DoFixedUpdate();
    CURRENT_UPDATE_FIGHTER = null;
  }

  private void DoFixedUpdate () {
  }

	/// <summary>
	/// shielding is cleared before the internal Hit call, so that hit skips the shield branch and
	/// launches the fighter. The 50 extra damage also raises that launch's knockback.
	/// </summary>
	private void ShieldBreak (Vector2 direction = default(Vector2))
	{
		this.shieldAmount = -0.35f;
		this.shielding = false;
		this.damage += 50f;

 		Hit h = FTools.Create ("ShieldBreakHit").GetComponent<Hit> ();
		h.transform.position = transform.position + (Vector3)UnityEngine.Random.insideUnitCircle * 0.5f;
		h.direction = direction;
		h.radialPortion = 0f;
		Hit (h);
		h.enabled = false;
	}

  /// <summary>
  /// Platform velocity is added only in Grounded or Down and is cleared otherwise. Pending
  /// overlap_add is used once per call.
  /// </summary>
  private void SetXV (float xv) {
    if (!Grounded() || FTools.BadVector3(ground_velocity)) {
      ground_velocity = Vector2.zero;
    }
    xv += ground_velocity.x;

    rig.velocity = new Vector2(xv + overlap_add.x, rig.velocity.y);

    overlap_add.x = 0f;
  }
  private void SetYV (float yv) {
    if (!Grounded() || FTools.BadVector3(ground_velocity)) {
      ground_velocity = Vector2.zero;
    }
    yv += ground_velocity.y;

    rig.velocity = new Vector2(rig.velocity.x, yv + overlap_add.y);

    overlap_add.y = 0f;
  }

	public SpriteRenderer Sprite()
	{
		return sr;
	}
	public bool Right()
	{
		return direction.x > 0;
	}
  public bool Grounded()
  {
    return currentState == State.Grounded || currentState == State.Down;
  }

	public bool TouchingGround()
	{
		return GROUND_BELOW;
	}

  public void MakeHelpless()
  {
    if (!GROUND_BELOW)
    {
      currentState = State.Helpless;
    }
  }

  public bool Helpless()
  {
    return currentState == State.Helpless;
  }

  public bool Flailing()
  {
    return currentState == State.Flailing;
  }

  public Collider2D GetCurrentGround () {
    return current_ground_col;
  }

  /// <summary>
  /// The first contact while flailing at low vertical speed is a tumble landing. A flat surface
  /// with horizontal speed under 10 puts the fighter in Down with a small hop. Otherwise the part
  /// of the relative velocity along the normal is kept at half strength on floors and 0.75 on
  /// walls, and the rest is removed.
  /// </summary>
  private void Touch(Collision2D col, bool firstHit)
  {
    if (firstHit) {
      if(Flailing() && Mathf.Abs (rig.velocity.y) < 1f) {
        Vector2 normal = AverageNormal(col);

        MainCameraPivot.shake = 0.3f;
        FTools.Create("Effects/SmallHit").transform.position = transform.position;

        if (normal.y > 0.6f && Mathf.Abs (col.relativeVelocity.x) < 10f) {
          this.currentState = State.Down;
          rig.velocity = Vector2.up * 10f;
          MainCameraPivot.shake = 0.5f;
          return;
        }

        Vector2 parallel = FTools.Project (col.relativeVelocity, normal.normalized);
        Vector2 perpendicular = col.relativeVelocity - parallel;
        if (normal.y > 0.6f) {
          rig.velocity = (col.otherRigidbody.velocity - perpendicular) + parallel * 0.5f;
        }
        else {
          rig.velocity = (col.otherRigidbody.velocity - perpendicular) + parallel * 0.75f;
        }
        return;
      }
    }
    // A landing is only detected when vertical speed is near zero and some contact lies below the
    // transform with an upward-facing normal.
    if (Mathf.Abs (rig.velocity.y) > 0.05f) return;
    for (int i = 0; i < col.contacts.Length; i++)
    {
      if (col.contacts[i].point.y < transform.position.y) {
        if (col.contacts[i].normal.y > 0)
        {
          if (!GROUND_BELOW) {
            Land(col.collider);
          }
          break;
        }
      }
    }
  }

  private Vector2 AverageNormal (Collision2D col) {
    Vector2 res = Vector2.zero;
    int count = 0;
    for (int i = 0; i < col.contacts.Length; i++) {
      res += col.contacts[i].normal;
      count++;
    }
    res /= count;
    return res;
  }

  /// <summary>
  /// Records the surface for platform tracking, sets GROUND_BELOW and informs the MoveSet. States
  /// switch to Grounded in their own update methods.
  /// </summary>
  private void Land (Collider2D ground) {
    current_ground = ground.transform;
    current_ground_col = ground;
    GROUND_BELOW = true;
    FTools.Create("Effects/Land").transform.position = transform.position + (Vector3)ass;

    moveSet.Land(ground);
  }

  private void OnCollisionEnter2D (Collision2D col) {
    Touch(col, true);
  }

  private void OnCollisionStay2D (Collision2D col){
    Touch(col, false);
  }

  public void RemoveHelpless()
  {
    if (this.currentState == State.Helpless)
    {
      currentState = State.Aerial;
    }
  }

	public enum State {
  	Grounded,
  	Aerial,
  	Flailing,
		Helpless,
		Dead,
    Respawn,
    Prematch,
    LedgeGrab,
    Down
  }
}
