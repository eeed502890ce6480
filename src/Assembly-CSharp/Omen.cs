/*
 * Fighter move set built around the spin of its model, held in an Oscillate component. X lets the
 * player wind the spin up with stick motion for up to four seconds. Y warps a fixed distance and
 * releases a pulse scaled by the spin. B fires a quick shot on a tap or a laser on a hold, with
 * cooldowns shortened by faster spin. Being hit or locked out kicks the spin in a random
 * direction. Y hands its teleport to FixedUpdate through mustWarp and toWarp, and AU_Omen gives
 * the AI button desires that spin up, then warp or shoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Omen : MoveSet
{
    public GameObject sightLine;

    public GameObject model;

    private OmenModel om;

    private Vector3 modelScale;

    public bool spin_paused;

    private ParticleSystem p_spark;

    private ParticleSystem p_sparkle;

    private bool prevflailing;

    private Vector3 flailingDirection = Vector3.zero;

    private float WARP_INVIS_T;

    /// <summary>
    /// Set by Y and cleared by FixedUpdate after it moves the body, and Y waits on it.
    /// </summary>
    private bool mustWarp;

    private Vector2 toWarp;

    /// <summary>
    /// Recorded by Y around the warp; Y then waits until one of these vectors is zero, and this
    /// class only assigns them.
    /// </summary>
    public Vector3 warp_from = Vector3.zero;

    public Vector3 warp_to = Vector3.zero;

    protected override void Init()
    {
        this.om = base.GetComponentInChildren<OmenModel>();
        this.X_cooldown = 0.5f;
        this.modelScale = this.om.transform.localScale;
        this.Y_cooldown = 0.5f;
        this.X_overrideMovement = true;
        this.Y_overrideMovement = true;
    }

    public override void InformAI()
    {
        Debug.Log("Adding AI ability understandings.");
        this.fighter.ai.Add(new Omen.AU_Omen(this));
    }

    private void InitParticles()
    {
        // Created once and reused, parented to the fighter one unit toward negative z, and stopped
        // until an ability plays them.
        if (this.p_spark == null)
        {
            this.p_spark = FTools.Create("Effects/OmenSpark").GetComponent<ParticleSystem>();
            this.p_sparkle = FTools.Create("Effects/OmenSparkle").GetComponent<ParticleSystem>();
            this.p_spark.transform.parent = base.transform;
            this.p_spark.transform.localPosition = new Vector3(0f, 0f, -1f);
            this.p_sparkle.transform.parent = base.transform;
            this.p_sparkle.transform.localPosition = new Vector3(0f, 0f, -1f);
            this.p_sparkle.Stop();
            this.p_spark.Stop();
        }
    }

    protected override void ChildReset()
    {
        // Each reset re-enables the spin and clears its pause.
        Oscillate oscillate = this.model.GetComponent<Oscillate>();
        oscillate.enabled = true;
        this.spin_paused = false;
        oscillate.Slowdown(100f);
        this.InitParticles();
        this.p_sparkle.Stop();
        this.p_spark.Stop();
    }

    protected override void ChildUpdate()
    {
        Oscillate oscillate = this.model.GetComponent<Oscillate>();
        oscillate.spin_paused = this.spin_paused;
        if (this.fighter.Flailing() || this.fighter.lockoutTimer > 0f)
        {
            // prevflailing latches so the random kick happens once per flailing or lockout
            // episode, and it resets when the episode ends.
            if (!this.prevflailing)
            {
                this.prevflailing = true;
                this.flailingDirection = UnityEngine.Random.insideUnitSphere.normalized;
                // The kick size is 120 + 200·lockout + 50·speed; for example, a 0.5 s lockout at
                // speed 4 gives 120 + 100 + 200 = 420 along a random unit direction.
                Vector3 spin = this.flailingDirection * (120f + this.fighter.lockoutTimer * 200f + this.rig.velocity.magnitude * 50f);
                // Each axis is replaced only when the kick is larger in magnitude, so a hit never
                // lowers an existing faster spin rate.
                if (Mathf.Abs(oscillate.xr) < Mathf.Abs(spin.x))
                {
                    oscillate.xr = spin.x;
                }
                if (Mathf.Abs(oscillate.yr) < Mathf.Abs(spin.y))
                {
                    oscillate.yr = spin.y;
                }
                if (Mathf.Abs(oscillate.zr) < Mathf.Abs(spin.z))
                {
                    oscillate.zr = spin.z;
                    return;
                }
            }
        }
        else
        {
            this.prevflailing = false;
        }
    }

    protected override IEnumerator X(Vector2 stick)
    {
        Oscillate os = this.om.GetComponent<Oscillate>();
        this.p_spark.Play();
        this.p_sparkle.Play();
        FTools.PlaySound("pulse1", 0.4f).pitch = 1.5f;
        float timer = 4f;
        bool beginning = true;
        while (Controls.ButtonAtAll("X", this.player))
        {
            // The fighter drifts toward a stop at 10 units per second while charging.
            this.rig.velocity = Vector2.MoveTowards(this.rig.velocity, Vector2.zero, Time.deltaTime * 10f);
            Vector2 before = Controls.LStick(this.player);
            // On the first pass the stick is treated as centred, so a stick already tilted when X
            // is pressed still counts as a push.
            if (beginning)
            {
                before = Vector2.zero;
                beginning = false;
            }
            yield return 1;
            Vector2 after = Controls.LStick(this.player);
            // Frames with zero time, such as a paused game, are skipped to avoid dividing by zero.
            if (Time.deltaTime > 0f)
            {
                Vector2 stickVelocity = (after - before) / Time.deltaTime;
                // push is the outward speed of the stick, clamped to 0..1, so only moving the
                // stick away from centre adds spin and pulling back adds none.
                float push = Mathf.Clamp((after.magnitude - before.magnitude) / Time.deltaTime, 0f, 1f);
                ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime = this.p_sparkle.velocityOverLifetime;
                velocityOverLifetime.x = Mathf.Clamp(os.yr * 0.01f, -5f, 5f);
                velocityOverLifetime.y = Mathf.Clamp(os.xr * 0.01f, -5f, 5f);
                // Vertical stick motion feeds the x rate and horizontal motion feeds the y rate,
                // while circling the stick drives z at 15 times its angular speed.
                os.xr += stickVelocity.y * push * 10f;
                os.yr += stickVelocity.x * push * 10f;
                float turnSpeed = FTools.AngleFromTo(before, after, false) / Time.deltaTime;
                os.zr -= turnSpeed * 15f;
            }
            timer -= Time.deltaTime;
            // Holding through the full 4 seconds ends the charge and leaves the fighter helpless,
            // but releasing X earlier does not.
            if (timer <= 0f)
            {
                break;
            }
        }
        FTools.PlaySound("pulse1", 0.4f).pitch = 1.5f;
        this.p_spark.Play();
        this.p_sparkle.Stop();
        if (timer <= 0f)
        {
            this.fighter.MakeHelpless();
        }
    }

    /// <summary>
    /// Ignores its argument and returns a fixed warp distance of 13, which the AI also uses to
    /// judge when to warp.
    /// </summary>
    public static float YRange(Oscillate os)
    {
        return 13f;
    }

    protected override IEnumerator Y(Vector2 stick)
    {
        this.rig.velocity = Vector2.zero;
        float range = Omen.YRange(this.model.GetComponent<Oscillate>());
        // Normalising makes any tilt warp the full range, while a centred stick leaves the
        // destination at the current position.
        if (stick.magnitude > 0f)
        {
            stick = stick.normalized;
        }
        Vector2 destination = (Vector2)base.transform.position + stick * range;
        FTools.PlaySound("pulse1", 0.4f);
        this.mustWarp = true;
        this.toWarp = destination;
        this.warp_from = base.transform.position;
        // Waits for FixedUpdate to perform the move.
        while (this.mustWarp)
        {
            yield return 1;
        }
        this.warp_to = base.transform.position;
        yield return 1;
        // Holds the ability open while both recorded positions are non-zero, and proceeds as soon
        // as either becomes the zero vector.
        while (this.warp_to.magnitude > 0f && this.warp_from.magnitude > 0f)
        {
            yield return 1;
        }
        FTools.PlaySound("pulse1", 0.4f);
        base.transform.localScale = Vector3.one;
        Oscillate oscillate = this.model.GetComponent<Oscillate>();
        // A spin magnitude of 2000 gives strength 2: a 0.12 s freeze and a pulse three times its
        // base size, with power ×0.8 and damage +10. A magnitude of 4000 or more caps strength at
        // 4.
        float strength = Mathf.Clamp(oscillate.Magnitude() / 1000f, 0f, 4f);
        if (strength > 0f)
        {
            FFF.ScreenFreeze(0.02f + strength * 0.05f);
            FTools.PlaySound("laser0", 0.4f);
            Hit pulse = FTools.Create("Attacks/OmenPulse").GetComponent<Hit>();
            pulse.transform.forward = -Vector3.forward;
            pulse.transform.localScale *= 1f + strength;
            pulse.transform.position = base.transform.position;
            oscillate.Slowdown(100000f);
            pulse.parent = this.fighter;
            pulse.hurtParent = false;
            pulse.radialPortion = 1f;
            pulse.power *= strength * 0.4f;
            pulse.damage += strength * 5f;
        }
        // Y ends in the helpless state whether or not a pulse fires.
        this.fighter.MakeHelpless();
    }

    private void FixedUpdate()
    {
        if (this.mustWarp)
        {
            // Moving and zeroing velocity here keeps the teleport inside the physics step, and
            // resetting the model's local offset lines it up with the moved body.
            this.rig.MovePosition(this.toWarp);
            this.rig.velocity = Vector2.zero;
            this.mustWarp = false;
            this.fighter.MakeHelpless();
            this.model.transform.localPosition = Vector3.zero;
        }
    }

    protected override void CancelY()
    {
        this.spin_paused = false;
    }

    protected override IEnumerator B(Vector2 stick)
    {
        // A release within the first 0.2 s counts as a tap and runs Shoot by stepping its
        // enumerator inline, while holding past that fires the laser.
        float t = 0.2f;
        while (t > 0f)
        {
            yield return 1;
            t -= Time.deltaTime;
            if (!Controls.ButtonHold("B", this.player))
            {
                IEnumerator shot = this.Shoot(stick);
                while (shot.MoveNext())
                {
                    yield return 1;
                }
                yield break;
            }
        }
        FTools.PlaySound("laser0", 0.4f).pitch += UnityEngine.Random.Range(-0.2f, 0.2f);
        MainCameraPivot.shake = 0.1f;
        GameObject laserObject = FTools.Create("Attacks/OmenLaser");
        OmenLaser laser = laserObject.GetComponent<OmenLaser>();
        laser.parent = this.fighter;
        laser.transform.position = this.sightLine.transform.position;
        laser.transform.forward = this.model.transform.forward;
        // Parenting to the model makes the beam follow the model's rotation while it lasts.
        laser.transform.parent = this.model.transform;
        this.model.GetComponent<Oscillate>().Slowdown(0.025f);
        t = 0.4f;
        while (t > 0f)
        {
            yield return 1;
            t -= Time.deltaTime;
            // Laser power tracks spin for the whole 0.4 s: a magnitude of 600 or more gives full
            // power, and 300 gives 0.5.
            laser.power = Mathf.Clamp(this.model.GetComponent<Oscillate>().Magnitude() / 600f, 0f, 1f);
        }
        // Faster spin shortens the cooldown: a magnitude of 500 gives a multiplier of 10 and Bt =
        // 0.3 + 0.1 = 0.4, while a slow spin gives 1.3.
        this.Bt = 0.3f + 1f / this.CooldownMult();
    }

    private float CooldownMult()
    {
        // Spin magnitude over 50, clamped to 1..500, so a cooldown is divided by at most 500.
        return Mathf.Clamp(this.model.GetComponent<Oscillate>().Magnitude() / 50f, 1f, 500f);
    }

    private IEnumerator Shoot(Vector2 stick)
    {
        this.anim.SetAnimation("shoot", false);
        Debug.Log("SS");
        FTools.PlaySound("blast2", 0.4f);
        // A centred stick is replaced by the fighter's facing, but the shot's aim below comes from
        // the model's forward vector.
        if (stick.magnitude == 0f)
        {
            stick = this.fighter.direction;
        }
        Vector3 aim = this.model.transform.forward.normalized;
        this.rig.velocity *= 0f;
        // Stops the fighter and removes its gravity at the moment of firing.
        this.rig.gravityScale = 0f;
        Hit shot = FTools.Create("Attacks/OmenShot").GetComponent<Hit>();
        shot.parent = this.fighter;
        shot.transform.position = base.transform.position + aim * 1.5f;
        shot.hurtParent = false;
        shot.stayTime = 4f;
        shot.transform.up = aim;
        Rigidbody2D shotBody = shot.GetComponent<Rigidbody2D>();
        // The body moves only in 2D, so the z part of the aim is handed to OmenShot as a separate
        // speed.
        shotBody.velocity = aim * 20f;
        shotBody.gravityScale = 0f;
        shot.direction = aim;
        shot.GetComponent<OmenShot>().z_velocity = aim.z * 20f;
        this.model.GetComponent<Oscillate>().Slowdown(0.01f);
        // The tap cooldown runs from 0.45 s at slow spin down toward 0.05 s.
        this.Bt = 0.05f + 0.4f / this.CooldownMult();
        yield break;
    }

    public class AU_Omen : AI_AbilityUnderstanding
    {
        private Omen omen;

        private Oscillate ol;

        private Vector2 spindir = Vector2.zero;

        public AU_Omen(Omen _omen)
        {
            this.omen = _omen;
            this.button = "Y";
            this.ol = this.omen.model.GetComponent<Oscillate>();
        }

        /// <summary>
        /// Checks run in priority order. Build spin when its magnitude is below 400 or X is active,
        /// continue an active B, and warp when the target is within 1 of the Y range or Y is
        /// active. Otherwise tap B when the target is within 40 units.
        /// </summary>
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target)
        {
            float spinMagnitude = this.ol.Magnitude();
            Vector2 v = target.transform.position - me.transform.position;
            List<AI_ControlsDesire> list = new List<AI_ControlsDesire>();
            if (spinMagnitude < 400.0 || me.GetCurrentAbilityButton().Equals("X"))
            {
                // From idle, a fresh random spin direction is chosen and X is pressed.
                if (me.GetCurrentAbilityButton().Equals("") && !Controls.ButtonAtAll("X", me.player) && me.GetCurrentAbility() == null)
                {
                    this.spindir = UnityEngine.Random.insideUnitCircle.normalized;
                    list.Add(new AI_ControlsDesire("X", 1f));
                }
                else if ((!Controls.ButtonAtAll("X", me.player) || me.GetCurrentAbility() != null) && Mathf.Sin(Time.timeSinceLevelLoad * 2f) < 0f)
                {
                    // X is held only while sin(2t) is negative, about 1.57 s on and 1.57 s off, so
                    // the charge ends on release. Meanwhile the stick flicks between spindir and
                    // centre at a fast rhythm, producing repeated outward pushes.
                    list.Add(new AI_ControlsDesire("X", 1f));
                    if (Mathf.Sin(Time.timeSinceLevelLoad * 50f) < 0f)
                    {
                        list.Add(new AI_ControlsDesire("L_X", this.spindir.x));
                        list.Add(new AI_ControlsDesire("L_Y", this.spindir.y));
                    }
                    else
                    {
                        list.Add(new AI_ControlsDesire("L_X", 0f));
                        list.Add(new AI_ControlsDesire("L_Y", 0f));
                    }
                }
            }
            else if (me.GetCurrentAbilityButton().Equals("B"))
            {
                list.Add(new AI_ControlsDesire("B", 1f));
                // The stick is aimed along the raw offset to the target.
                list.Add(new AI_ControlsDesire("L_X", v.x));
                list.Add(new AI_ControlsDesire("L_Y", v.y));
            }
            else if ((v.magnitude > Omen.YRange(this.ol) - 1f && v.magnitude < Omen.YRange(this.ol) + 1f) || me.GetCurrentAbilityButton().Equals("Y"))
            {
                list.Add(new AI_ControlsDesire("Y", 1f));
                list.Add(new AI_ControlsDesire("L_X", v.x));
                list.Add(new AI_ControlsDesire("L_Y", v.y));
            }
            else if (v.magnitude < 40f)
            {
                // B is pressed again only while an ability runs or B is not held, so the AI
                // releases B between taps.
                if (me.GetCurrentAbility() != null || !Controls.ButtonAtAll("B", me.player))
                {
                    list.Add(new AI_ControlsDesire("B", 1f));
                }
                list.Add(new AI_ControlsDesire("L_X", v.x));
                list.Add(new AI_ControlsDesire("L_Y", v.y));
            }
            return list;
        }
    }
}
