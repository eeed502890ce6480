/*
 * Runs a fighter's moves around one throwable ball. B throws a ball when hasBall is true and
 * otherwise explodes the live one. X hovers and pulls the ball in while charging, then spikes it
 * if it is close enough. Y warps along the stick or onto the ball and relaunches it. ChildUpdate
 * ticks the respawn and warp timers each frame, derives hasBall, explodes a ball left out too
 * long, and ties the ball's Hit values to its speed. The Y coroutine only sets mustWarp and
 * toWarp; FixedUpdate moves the fighter and clears the flag, and Y waits for that.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Volleybrawler : MoveSet {
    /// <summary>
    /// The live ball, or null while none is in play; every path here that destroys it also nulls
    /// it.
    /// </summary>
    private GameObject ball;
    /// <summary>
    /// Grows while no ball is held and resets to 0 while one is; ContactWithBall refuses a spike
    /// during the first 0.2 s.
    /// </summary>
    private float timeSinceThrow;
    /// <summary>
    /// Counts down every frame. ExplodeBall sets it to 1.4, so a new ball is ready 1.4 s later.
    /// ThrowBall sets it to 0, so ChildUpdate explodes the ball when it reaches -4, about 4 s after
    /// the throw.
    /// </summary>
    private float ballRespawn;
    /// <summary>
    /// -1 means not read yet; the first frame a ball exists, its gravityScale is cached so it can
    /// be restored after pulling zeroes it.
    /// </summary>
    private float ballgrav = -1;
    /// <summary>
    /// True while a spike or throw animation loop runs; ChildUpdate skips StandardAnimationUpdate
    /// meanwhile.
    /// </summary>
    private bool spiking;

    private ParticleSystem p_charging;
    private ParticleSystem p_aiming;
    [HideInInspector]
    public bool hasBall;
    [HideInInspector]
    public bool mustWarp;
    [HideInInspector]
    public Vector2 toWarp;
    /// <summary>
    /// Starts true so the pickup sound only plays on a real false-to-true change.
    /// </summary>
    private bool prevHasBall = true;
    /// <summary>
    /// True only while X is held during Smack; ChildUpdate gives the ball zero gravity then.
    /// </summary>
    private bool pulling;
    /// <summary>
    /// Time left with the fighter shrunk after a warp; ChildUpdate restores full scale at or below
    /// zero.
    /// </summary>
    private float WARP_INVIS_T;

    protected override void Init() {
        Y_cooldown = 1f;
        Y_overrideMovement = true;
        mStats.floatTime = 0.8f;

        // Drops any ball left from before, so the fighter starts holding one.
        if (ball != null) {
            Destroy(ball);
        }
        hasBall = true;
        prevHasBall = true;
        X_overrideMovement = true;

        SetParticles();
    }
    public override void InformAI() {
        fighter.ai.Add(new AU_Vanesza(this));
    }
    /// <summary>
    /// AI for this move set; returns button and stick wishes read from the move set's public and
    /// nested-visible state.
    /// </summary>
    public class AU_Vanesza : AI_AbilityUnderstanding {
        private Volleybrawler vb;
        public AU_Vanesza(Volleybrawler _vb) {
            vb = _vb;
            button = "Y";
        }
        /// <summary>
        /// Checks cases in priority order and adds at most one button with its stick axes; an empty
        /// list means no wish.
        /// </summary>
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target) {
            List<AI_ControlsDesire> outp = new List<AI_ControlsDesire>();

            Vector2 meToTarget = target.transform.position - me.transform.position;

            // While holding the ball, asks for B with the stick up and toward the target, giving
            // an upward throw that leans toward them.
            if (vb.hasBall) {
                if (!Controls.ButtonAtAll("B", me.player)) {
                    outp.Add(new AI_ControlsDesire("B", 1f));
                    outp.Add(new AI_ControlsDesire("L_X", meToTarget.x));
                    outp.Add(new AI_ControlsDesire("L_Y", 1f));
                }
            }else if (vb.ball != null) {
                Vector2 meToBall = (Vector2)vb.ball.transform.position - (Vector2)me.transform.position;
                Vector2 ballToTarget = (Vector2)target.transform.position - (Vector2)vb.ball.transform.position;

                //Hit the ball towards the target
                if (vb.mustWarp) {
                    // Once the warp destination is within 2 units of the ball, aims the stick from
                    // ball to target. Y reads the stick after warping to relaunch the ball.
                    if ((vb.toWarp - (Vector2)vb.ball.transform.position).magnitude < 2f) {
                        outp.Add(new AI_ControlsDesire("L_X", ballToTarget.x));
                        outp.Add(new AI_ControlsDesire("L_Y", ballToTarget.y));
                    }
                }else if (me.Grounded() && Random.Range(0, 5) == 0) {
                    //Jump rarely
                    outp.Add(new AI_ControlsDesire("A", 1f));
                }else if (meToBall.magnitude > ballToTarget.magnitude && vb.Yt <= 0 && !Controls.ButtonAtAll("X", me.player)) {
                    //Warp
                    outp.Add(new AI_ControlsDesire("Y", 1f));
                    outp.Add(new AI_ControlsDesire("L_X", meToBall.x));
                    outp.Add(new AI_ControlsDesire("L_Y", meToBall.y));
                }else if (meToBall.magnitude < 9f) {
                    // For a large ball (scale x above 3) or one over 4 units away, X is held only
                    // while sin(20t) is negative. That is half of each cycle of about 0.31 s,
                    // giving short charges. A near small ball gets X held steadily.
                    if (vb.ball.transform.localScale.x > 3 || meToBall.magnitude > 4) {
                        if (Mathf.Sin(Time.timeSinceLevelLoad * (20f)) < 0f) {
                            outp.Add(new AI_ControlsDesire("X", 1f));
                            outp.Add(new AI_ControlsDesire("L_X", meToTarget.x));
                            outp.Add(new AI_ControlsDesire("L_Y", meToTarget.y));
                        }
                    }else {
                        outp.Add(new AI_ControlsDesire("X", 1f));
                        outp.Add(new AI_ControlsDesire("L_X", meToTarget.x));
                        outp.Add(new AI_ControlsDesire("L_Y", meToTarget.y));
                    }
                }else if(meToBall.magnitude < 20f) {
                    //Use less charge at longer distance
                    if (Mathf.Sin(Time.timeSinceLevelLoad * (8f)) > -0.4f) {
                        outp.Add(new AI_ControlsDesire("X", 1f));
                        outp.Add(new AI_ControlsDesire("L_X", meToTarget.x));
                        outp.Add(new AI_ControlsDesire("L_Y", meToTarget.y));
                    }
                }else {
                    // Beyond 20 units X is held constantly, though Smack only pulls the ball
                    // within 20 units.
                    outp.Add(new AI_ControlsDesire("X", 1f));
                    outp.Add(new AI_ControlsDesire("L_X", meToTarget.x));
                    outp.Add(new AI_ControlsDesire("L_Y", meToTarget.y));
                }
            }

            return outp;
        }
    }
    private void SetParticles() {
        // Both systems are created together, so a non-null p_charging means both exist; they sit
        // on the fighter at z 0.5.
        if (p_charging == null) {
            p_charging = FTools.Create("Effects/VanessaSparkle").GetComponent<ParticleSystem>();
            p_charging.transform.parent = transform;
            p_charging.transform.localPosition = new Vector3(0f, 0f, 0.5f);

            p_aiming = FTools.Create("Effects/VanessaAim").GetComponent<ParticleSystem>();
            p_aiming.transform.parent = transform;
            p_aiming.transform.localPosition = new Vector3(0f, 0f, 0.5f);
        }
    }
    protected override void ChildReset() {
        SetParticles();
        p_charging.Stop();
        p_aiming.Stop();
    }
    protected override void ChildUpdate() {
        // Undoes the 0.01 shrink that Y applies as warp invisibility.
        WARP_INVIS_T -= Time.deltaTime;
        if (WARP_INVIS_T <= 0) {
            transform.localScale = Vector3.one;
        }



        ballRespawn -= Time.deltaTime;

        // Holding a ball means no ball is in play and the respawn delay has run out.
        hasBall = (ball == null && ballRespawn <= 0);

        // ExplodeBall has no yield before its end, so StartCoroutine runs it to completion here.
        // It also resets ballRespawn to 1.4.
        if (ball != null && ballRespawn <= -4f) {
            StartCoroutine(ExplodeBall(Vector2.zero));
            ball = null;
        }

        // Stops the effects when no ability is active, for example when a charge ends without
        // finishing Smack.
        if (fighter.GetCurrentAbility() == null) {
            p_charging.Stop();
            p_aiming.Stop();
        }

        if (hasBall) {
            if (!prevHasBall) {
                FTools.PlaySound("pickup0");
            }
            timeSinceThrow = 0;
        }else {
            timeSinceThrow += Time.deltaTime;
        }
        prevHasBall = hasBall;

        if (!spiking && !p_charging.isPlaying) {
            string lockTo = "";
            if (hasBall) {
                lockTo = "ball";
            }
            StandardAnimationUpdate(lockTo);
        }

        if (ball != null) {
            // Cached only once, so later balls are assumed to share the first ball's gravityScale.
            if (ballgrav < 0) {
                ballgrav = ball.GetComponent<Rigidbody2D>().gravityScale;
            }

            if (pulling) {
                ball.GetComponent<Rigidbody2D>().gravityScale = 0;
            }else {
                ball.GetComponent<Rigidbody2D>().gravityScale = ballgrav;
            }

            Rigidbody2D r = ball.GetComponent<Rigidbody2D>();
            // The hitbox pushes along the ball's motion. Below 1 unit/s it is made fully radial
            // instead.
            ball.GetComponent<Hit>().direction = r.velocity.normalized;
            if (r.velocity.magnitude < 1f) {
                ball.GetComponent<Hit>().radialPortion = 1f;
            }else {
                ball.GetComponent<Hit>().radialPortion = 0f;
            }

            Hit h = ball.GetComponent<Hit>();
            // Power and damage ease toward speed/2 and speed/4 at 50 and 40 per second. A ball
            // moving at 60 trends to power 30 and damage 15, which wears down the values a spike
            // sets.
            h.power = FTools.FloatMoveToward(h.power, r.velocity.magnitude / 2f, Time.deltaTime * 50f);
            h.damage = FTools.FloatMoveToward(h.damage, r.velocity.magnitude / 4f, Time.deltaTime * 40f);
        }
    }
    /// <summary>
    /// Performs the warp on the physics step via MovePosition. It then stops the fighter's velocity
    /// and makes them helpless.
    /// </summary>
    private void FixedUpdate() {
        if (mustWarp) {
            rig.MovePosition(toWarp);
            rig.velocity = Vector2.zero;
            mustWarp = false;

            fighter.MakeHelpless();
        }
    }
    protected override IEnumerator X(Vector2 stick) {//Spike
        
        return Smack(stick);
    }
    /// <summary>
    /// Returns the coroutine without starting it; the caller runs it.
    /// </summary>
    protected override IEnumerator B(Vector2 stick) {//Pop
        if (hasBall) {
            return ThrowBall(stick);
        }else {
            return ExplodeBall(stick);
        }
    }
    /// <summary>
    /// Does nothing when no ball exists; otherwise leaves an explosion hitbox where the ball was.
    /// </summary>
    private IEnumerator ExplodeBall(Vector2 stick) {
        if (ball != null) {
            FTools.Create("Hitboxes/Explosion").transform.position = ball.transform.position;
            Destroy(ball);
            ball = null;
            ballRespawn = 1.4f;
        }
        yield break;
    }
    private IEnumerator Smack(Vector2 stick) {
        // A held ball cannot be spiked, so the move does nothing.
        if (hasBall) { yield break; }

        float chargeT = 0;
        p_charging.Play();

        // The small offset keeps the aim direction non-zero when the stick is neutral.
        p_aiming.transform.right = stick + new Vector2(0.05f, 0.05f);
        p_aiming.Play();

        float sound_t = 0;
        Rigidbody2D r = null;
        anim.SetAnimation("aerial");

        if (!hasBall && ball != null && ball.gameObject.activeSelf) {
            r = ball.GetComponent<Rigidbody2D>();
        }

        pulling = true;

        float chargeMultiplier = 1f;
        float chargeTimeBase = 1f;
        if (ball != null) {
            // Charge time scales with ball size. A scale x of 1.5 gives 1 s and 3 gives 2 s, and
            // the aim arrow slows by the same factor.
            chargeMultiplier = ball.transform.localScale.x / 1.5f;
        }
        float chargeTime = chargeTimeBase * chargeMultiplier;

        ParticleSystem.MainModule miter = p_aiming.main;
        miter.simulationSpeed = 1 / chargeMultiplier;//How quickly the arrow changes when analog sticking



        // Runs until X is released or the full charge time is reached.
        while (Controls.ButtonHold("X", player)) {
            if (Controls.LStick(player).magnitude > 0f) {
                stick = Controls.LStick(player);
                p_aiming.transform.right = stick.normalized;
            }

            // Touching ground launches the fighter up at 20; then near-zero gravity and damping
            // make them hover.
            if (fighter.TouchingGround()) {
                rig.velocity = new Vector2(0, 20f);
            }

            rig.gravityScale = 0.1f;
            rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 8f);

            // Within 20 units, the ball's velocity is steered toward 30 times its offset to the
            // fighter, at 200 units/s² of change.
            if (r != null && Vector2.Distance(r.position, transform.position) < 20) {
                r.velocity = Vector2.MoveTowards(r.velocity, ((Vector2)transform.position - r.position) * 30f, Time.deltaTime * 200f);
            }

            sound_t -= Time.deltaTime;
            if (sound_t <= 0) {
                sound_t += 0.25f;
                // A tick every 0.25 s, its pitch rising from 0.7 to 1.3 over the charge.
                FTools.PlaySound("charge1").pitch = 0.7f + chargeT / chargeTime * 0.6f;
            }

            chargeT += Time.deltaTime;
            if (chargeT > chargeTime) {
                chargeT = chargeTime;
                break;
            }
            yield return 1;
        }
        pulling = false;

        p_charging.Stop();
        p_aiming.Stop();

        p_aiming.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
        // Converts seconds to a 0–1 fraction of full charge for every scaling below.
        chargeT /= chargeTime;

        // Without contact, the charge was only a pull and no spike follows.
        if (ContactWithBall() == false) {
            yield break;
        }

        rig.velocity = Vector2.zero;
        ball.transform.position = transform.position;
        FTools.Create("Effects/SmallHit").transform.position = ball.transform.position;

        // Adds 5·chargeT to the scale vector's length. Each spike grows the ball, which lengthens
        // later charges.
        float magnitude = ball.transform.localScale.magnitude;
        magnitude += chargeT * 5f;
        ball.transform.localScale = ball.transform.localScale.normalized * magnitude;

        // The freeze lasts from 0.04 s at no charge to 0.59 s at full charge.
        FFF.ScreenFreeze(0.04f + chargeT * 0.55f);

        GameObject hc = FTools.Create("Effects/GreatImpact");
        hc.transform.position = transform.position;
        hc.transform.up = stick;
        hc.transform.localScale *= chargeT;

        FTools.PlaySound("blast2");
        MainCameraPivot.shake = 0.1f;

        // The speed factor runs from 35 to 85 times the stick vector.
        ball.GetComponent<Rigidbody2D>().velocity = stick * (35f + chargeT * 50f);

        // These are set directly, then ChildUpdate eases them toward speed-based values each
        // frame.
        ball.GetComponent<Hit>().power = 10f + 30f * chargeT;
        ball.GetComponent<Hit>().damage = 15f + 20f * chargeT;
        ball.GetComponent<Hit>().ResetHits(false);
        ball.GetComponent<Hit>().ResetTimer();

        // Starts at 0 or π by facing and runs for 2π. At 80 per second the spike pose lasts about
        // 0.08 s.
        float ft = 0;
        float tft = Mathf.PI * 2;
        if (!sr.flipX) {
            ft = Mathf.PI;
        }
        tft += ft;


        fighter.direction = stick;
        anim.SetAnimation("spike");
        spiking = true;

        while (ft < tft) {
            ft += Time.deltaTime * 80;
            yield return 1;
        }
        spiking = false;
    }
    private bool ContactWithBall() {
        // Refuses a ball thrown under 0.2 s ago, a missing ball, or a ball still held. Otherwise
        // contact means within 2.7 units.
        if (timeSinceThrow < 0.2f) { Debug.Log(".."); return false; }
        if (ball == null) { Debug.Log(".."); return false; }
        if (hasBall) { Debug.Log(".."); return false; }
        float dist = 2.7f;
        if (Vector2.Distance(ball.transform.position, transform.position) <= dist) {
            return true;
        }
        Debug.Log("....");
        return false;
    }
    private IEnumerator ThrowBall(Vector2 stick) {
        FTools.PlaySound("squeaker0");

        float ft = 0;
        float tft = Mathf.PI * 2;
        if (!sr.flipX) {
            ft = Mathf.PI;
        }
        tft += ft;


        // With a neutral stick, the throw follows the fighter's current motion.
        if (stick.magnitude < 0.1f) {
            stick = rig.velocity.normalized;
        }
        stick = ForceDirection(stick).normalized;

        GameObject b = FTools.Create("Attacks/Ball");
        b.transform.position = transform.position;
        b.GetComponent<Hit>().parent = fighter;
        b.GetComponent<Rigidbody2D>().velocity = stick * 15f;
        b.GetComponent<Rigidbody2D>().angularVelocity = 1000;
        ball = b;
        // Starting the countdown at 0 gives the thrown ball about 4 s before ChildUpdate explodes
        // it.
        ballRespawn = 0;

        rig.velocity = Vector2.zero;
        spiking = true;
        fighter.direction = stick;
        anim.SetAnimation("spike");
        // At 50 per second, the 2π loop holds the pose about 0.13 s.
        while (ft < tft) {
            ft += Time.deltaTime * 50;
            yield return 1;
        }
        spiking = false;
        Xt = 0.35f;
    }
    protected override IEnumerator Y(Vector2 stick) {//Recall
        rig.velocity = Vector2.zero;

        // range limits both the stick warp and how far away a ball can be to be snapped onto.
        float range = 10f;

        float t = 0.25f;

        Vector2 home = rig.position + (stick * range);

        bool hitBall = false;

        if (ball != null) {
            // Snaps onto the ball if the stick target lands within 2 units of it. It also snaps
            // for a neutral stick or one within about 26° of the ball's direction (unit vectors
            // under 0.45 apart) when the ball is within range. The destination leads the ball by t
            // seconds of its velocity.
            if (Vector2.Distance(home, ball.transform.position) < 2f) {
                home = (Vector2)ball.transform.position + ball.GetComponent<Rigidbody2D>().velocity * t;
                hitBall = true;
            }else if(stick.magnitude < 0.05f || Vector2.Distance(stick.normalized, (Vector2)(ball.transform.position - transform.position).normalized) < 0.45f) {
                if (((Vector2)ball.transform.position - (Vector2)transform.position).magnitude < range) {
                    home = (Vector2)ball.transform.position + ball.GetComponent<Rigidbody2D>().velocity * t;
                    hitBall = true;
                }
            }
        }




        FTools.PlaySound("blast1");
        FTools.Create("Effects/Warp").transform.position = transform.position + new Vector3(0f, 0f, -0.1f);
        mustWarp = true;
        toWarp = home;
        // Shrinking the fighter hides them; ChildUpdate restores scale after 0.25 s.
        transform.localScale = Vector3.one * 0.01f;
        WARP_INVIS_T = 0.25f;

        // A half-size impact effect is placed midway along the warp path and points along it.
        Vector2 middleALT = ((Vector2)transform.position + home) / 2;

        GameObject trn = FTools.Create("Effects/GreatImpact");
        trn.transform.position = middleALT;
        trn.transform.right = toWarp - (Vector2)transform.position;
        trn.transform.localScale *= 0.5f;

        // t is reused: after serving as the ball lead, it becomes a 0.25 s wait. The warp flag is
        // then awaited and one more frame passed.
        while (t > 0f) {
            t -= Time.deltaTime;
            yield return 1;
        }
        while (mustWarp) {
            yield return 1;
        }
        yield return 1;

        FTools.Create("Effects/Warp").transform.position = transform.position + new Vector3(0f,0f,-0.1f);
        FTools.PlaySound("blast1");
        transform.localScale = Vector3.one;

        // The relaunch aims with the live stick at speed 30 and fixed hit values, not with the
        // stick used to warp.
        if (hitBall && ball != null) {
            FFF.ScreenFreeze(0.12f);
            FTools.PlaySound("blast2");
            MainCameraPivot.shake = 0.1f;

            FTools.Create("Effects/SmallHit").transform.position = ball.transform.position;

            stick = Controls.LStick(player);
            ball.transform.position = transform.position;

            ball.GetComponent<Rigidbody2D>().velocity = stick * 30f;

            ball.GetComponent<Hit>().power = 35f;
            ball.GetComponent<Hit>().damage = 15f;
            ball.GetComponent<Hit>().ResetHits(false);
            ball.GetComponent<Hit>().ResetTimer();


            float ft = 0;
            float tft = Mathf.PI * 2;
            if (!sr.flipX) {
                ft = Mathf.PI;
            }
            tft += ft;
            // Sweeps the facing direction through a full turn at 80 radians per second.
            while (ft < tft) {
                ft += Time.deltaTime * 80;
                fighter.direction = new Vector2(Mathf.Cos(ft),Mathf.Sin(ft));
                yield return 1;
            }
        }
    }
    
}
