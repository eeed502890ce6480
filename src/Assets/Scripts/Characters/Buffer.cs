/*
 * Gives a fighter a queue-and-release moveset. Pressing X, Y or B records a move code (0, 1 or 2)
 * in a shared list instead of acting at once, and starts cooldowns. RB then plays the recorded
 * moves back, oldest first, as shot, lunge and punch coroutines. ChildUpdate keeps the three
 * cooldowns equal, resets them when lockout begins and shows a ready sparkle when they have run
 * out. The nested AI class decides when to queue and when to release, based on the queue length
 * and on the LAUNCHING flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Buffer : MoveSet
{
    


    #region AI    
    public override void InformAI()
    {
        fighter.ai.Add(new AU_Buffer(this));
    }
    /// <summary>
    /// Drives the AI for this moveset. It presses random buttons from a focus pattern until the
    /// queue is long enough, then presses RB once. While a launch runs, it steers the stick at the
    /// target, since each replayed move reads the left stick when it starts.
    /// </summary>
    public class AU_Buffer : AI_AbilityUnderstanding
    {
        Buffer buffer;

        public AU_Buffer(Buffer _buffer)
        {
            buffer = _buffer;
        }
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target)
        {
            List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();
            Vector2 dir = target.transform.position - me.transform.position;


            // prevlaunch tracks the previous frame's LAUNCHING value, so a new pattern is picked
            // only once, on the frame a launch begins.
            if(!buffer.LAUNCHING)
            {
                prevlaunch = false;
            }
            if(buffer.LAUNCHING)
            {
                if(!prevlaunch)
                {
                    prevlaunch = true;

                    // Random.Range with int arguments excludes the upper bound, so all four cases
                    // (0 to 3) can be chosen.
                    switch(Random.Range(0,4))
                    {
                        case 0:
                            focuses = new string[] { "Y", "Y", "Y", "X", "B" };
                            desirednum = 15;
                            break;
                        case 1:
                            focuses = new string[] { "Y", "X", "X", "X" };
                            
                            desirednum = 7;
                            break;
                        case 2:
                            focuses = new string[] { "Y", "B" };
                            desirednum = 4;
                            break;
                        case 3:
                            focuses = new string[] { "Y", "Y", "Y", "X", "B" };
                            desirednum = 45;
                            break;
                    }
                }
                if (!target.Dead())
                {
                    output.Add(new AI_ControlsDesire("L_X", dir.x));
                    output.Add(new AI_ControlsDesire("L_Y", dir.y));
                }
            }
            else if(buffer.buffer.Count > 0 && want_to_launch && !Controls.ButtonAtAll("RB", me.player))
            {
                output.Add(new AI_ControlsDesire("RB",1f));
                want_to_launch = false;
            } else
            {
                // The AI queues only after all three cooldowns have dropped below zero; they are
                // synced to one value in ChildUpdate.
                if (buffer.Xt < 0 && buffer.Bt < 0 && buffer.Yt < 0)
                {
                    string foc = focuses[UnityEngine.Random.Range(0, focuses.Length)];

                    // When this ground check fails, Y (queue code 1, the lunge) is forced.
                    if(!buffer.fighter.CheckGround(true, 0f, 200f))
                    {
                        foc = "Y";
                    }

                    output.Add(new AI_ControlsDesire(foc, 1f));
                    // The threshold gets a random margin of 0 to 5; for example, with desirednum
                    // 15 the AI launches after 15 to 20 queued moves.
                    if (buffer.buffer.Count >= desirednum + Random.Range(0, 6))
                    {
                        want_to_launch = true;
                    }
                }
                // While locked out with moves queued, the AI launches early if damage is above 70
                // or the ground check fails.
                if(buffer.buffer.Count > 0 && buffer.fighter.lockoutTimer > 0f)
                {
                    if(buffer.fighter.damage > 70 || !buffer.fighter.CheckGround(false,0f,200f))
                    {
                        want_to_launch = true;
                    }
                }
            }

            return output;
        }
        bool want_to_launch = false;
        bool prevlaunch = false;
        string[] focuses = new string[] { "Y", "Y", "Y", "X", "B" };
        int desirednum = 15;
    }
    #endregion

    /// <summary>
    /// Lets every button act and cancel during lockout, scales jump to 82% and dash to 90%, leaves
    /// aerial dash unchanged and then creates the particles.
    /// </summary>
    protected override void Init()
    {
        X_cancelable = true;
        B_cancelable = true;
        Y_cancelable = true;
        X_canWhileLockedOut = true;
        B_canWhileLockedOut = true;
        Y_canWhileLockedOut = true;
        rb_override = true;

        RB_cancelable = true;
        RB_canWhileLockedOut = true;


        mStats.aerialDash *= 1f;
        mStats.jump *= 0.82f;
        mStats.dash *= 0.9f;


        InitParticles();

    }

    ParticleSystem p_ready;
    ParticleSystem p_charged;
    ParticleSystem p_launch;
    public SpriteRenderer face;
    /// <summary>
    /// Set when RB is pressed during lockout and cleared when that launch finishes; ChildUpdate
    /// also clears it when no ability is running. The AI reads it.
    /// </summary>
    bool LAUNCHING = false;
    bool prev_lockout = false;
    /// <summary>
    /// The null check on p_ready makes repeat calls, such as the one from ChildReset, do nothing
    /// after the first. fighter is looked up first because the colour index needs fighter.player,
    /// which is 1-based.
    /// </summary>
    void InitParticles()
    {
        if(p_ready == null)
        {
            if(fighter == null)
            {
                fighter = GetComponent<Fighter>();
            }
            p_ready = FTools.Create("Effects/BufferSparkle").GetComponent<ParticleSystem>();
            p_charged = FTools.Create("Effects/BufferCharged").GetComponent<ParticleSystem>();
            p_launch = FTools.Create("Effects/BufferLaunch").GetComponent<ParticleSystem>();


            var main = p_charged.main;
            main.startColor = CharacterColors.inst.colors[fighter.player - 1];
            main = p_ready.main;
            main.startColor = CharacterColors.inst.colors[fighter.player - 1];
            main = p_launch.main;
            main.startColor = CharacterColors.inst.colors[fighter.player - 1];

            p_ready.Stop();
            p_charged.Stop();
            p_launch.Stop();

            p_ready.transform.parent = this.transform;
            p_ready.transform.localPosition = new Vector3(0, 0, -2);

            p_charged.transform.parent = this.transform;
            p_charged.transform.localPosition = new Vector3(0, 0, -2);

            p_launch.transform.parent = this.transform;
            p_launch.transform.localPosition = new Vector3(0, 0, -2);
        }
    }

    /// <summary>
    /// Types 0 to 2 play the input sound at pitches 1, 1.5 and 0.5. Any other value, such as the 4
    /// passed for launches, plays the launch sound.
    /// </summary>
    void PlaySound(int type)
    {
        if(type >= 0 && type < 3)
        {
            AudioSource a = FTools.PlaySound("buffer_input",0.4f);
            switch(type)
            {
                case 0:
                    a.pitch = 1f;
                    break;
                case 1:
                    a.pitch = 1.5f;
                    break;
                case 2:
                    a.pitch = 0.5f;
                    break;
            }
        } else
        {
            FTools.PlaySound("buffer_launch",0.4f);
        }
    }

    /// <summary>
    /// Type -1 means RB (launch); 0 to 2 are queue codes. During lockout that is not manual
    /// flailing, a launch waits for lockout to end while showing the charged effect, and queuing
    /// sets only a 0.07 cooldown. Outside lockout, a launch starts at once and queuing sets a
    /// cooldown of 1.
    /// </summary>
    IEnumerator DoBufferMove(int type, string button, Vector2 stick)
    {
        bool launch = type == -1;
        if (fighter.lockoutTimer > 0 && !fighter.ManuallyFlailing())
        {
            if (launch)
            {
                LAUNCHING = true;
                PlaySound(4);
                p_charged.Play();

                while (fighter.lockoutTimer > 0)
                {
                    yield return 1;
                }

                p_charged.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                IEnumerator rtn = LaunchBuffer();
                fighter.BeginOverridingMovement(true);
                while (rtn.MoveNext()) { yield return 1; }
                LAUNCHING = false;
            } else
            {
                buffer.Add(type);
                PlaySound(type);
                Xt = 0.07f;
                Yt = 0.07f;
                Bt = 0.07f;
                Debug.Log("CCC");
            }
        } else
        {
            if (launch)
            {
                PlaySound(4);
                
                IEnumerator rtn2 = LaunchBuffer();
                fighter.BeginOverridingMovement(true);
                while (rtn2.MoveNext()) { yield return 1; }
            }
            else
            {
                PlaySound(type);
                buffer.Add(type);
                Xt = 1;
                Yt = 1;
                Bt = 1;
            }
        }
    }

    /// <summary>
    /// Runs each frame. It treats manual flailing as no lockout, zeroes the cooldowns on the frame
    /// lockout begins, picks the animation and equalizes the cooldowns.
    /// </summary>
    protected override void ChildUpdate()
    {
        if(fighter.GetCurrentAbility() == null)
        {
            LAUNCHING = false;
        }
        face.flipX = fighter.Sprite().flipX;

        float lockoutTime = fighter.lockoutTimer;
        if(fighter.ManuallyFlailing())
        {
            lockoutTime = 0;
        }

        // Edge check: the cooldowns are zeroed only on the frame the lockout state changes to
        // active, not for every frame of lockout.
        if((lockoutTime>0) != prev_lockout)
        {
            prev_lockout = (lockoutTime>0);

            if (prev_lockout)
            {
                Xt = 0;
                Yt = 0;
                Bt = 0;
            }
        }
        

        if (kicking)
        {
            anim.SetAnimation("kick", false);
            
        } else if(shooting)
        {
            if(fighter.GetCurrentAbility() == null)
            {
                shooting = false;
            }
        } else
        {
            StandardAnimationUpdate();
        }

        // All three cooldowns take the largest value; for example, Xt 0.2, Yt 0.5 and Bt 0 all
        // become 0.5, so one press blocks every button equally.
        float maxCooldown = Xt;
        if (Yt > maxCooldown) { maxCooldown = Yt; }
        if (Bt > maxCooldown) { maxCooldown = Bt; }
        Xt = maxCooldown;
        Yt = maxCooldown;
        Bt = maxCooldown;

        if (Xt <= 0 && Yt <= 0 && Bt <= 0)
        {
            if (!p_ready.isPlaying)
            {
                p_ready.Play();
            }
        }
        else if (p_ready.isPlaying)
        {
            p_ready.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }
    }

    bool shooting = false;
    /// <summary>
    /// Waits a frame, then fires a bullet 1.5 units out along the stick (or the current facing if
    /// the stick is neutral) at speed 60 with a 4-second life. It then holds the fighter still for
    /// 0.1 seconds.
    /// </summary>
    IEnumerator Shoot(Vector2 stick)
    {
        shooting = true;
        yield return 1;
        anim.SetAnimation("shoot", false);
        Debug.Log("SS");
        FTools.PlaySound("blast2",0.4f);
        if (stick.magnitude == 0)
        {
            stick = fighter.direction;
        }
        Vector2 direction = stick.normalized;

        fighter.direction = direction;

        rig.velocity *= 0;
        rig.gravityScale = 0;

        Hit h = FTools.Create("Attacks/BufferBullet").GetComponent<Hit>();
        h.parent = fighter;
        h.transform.position = transform.position + (Vector3)direction * 1.5f;
        h.hurtParent = false;
        h.stayTime = 4f;
        h.transform.up = direction;
        h.GetComponent<Rigidbody2D>().velocity = direction * 60;
        h.GetComponent<Rigidbody2D>().gravityScale = 0f;
        h.direction = direction;

        for(float t = 0.1f; t > 0; t -= Time.deltaTime)
        {
            fighter.direction = direction;
            rig.velocity *= 0;
            yield return 1;
        }
        shooting = false;
    }
    bool kicking = false;
    /// <summary>
    /// Dashes at speed 45 for up to 0.1 seconds with a hitbox attached. With a neutral stick, it
    /// goes right when the sprite is flipped and left otherwise.
    /// </summary>
    IEnumerator Lunge(Vector2 stick)
    {
        kicking = true;
        anim.SetAnimation("lunge", false);
        float chargePower = 45;
        float chargeTime = 0.1f;

        if (stick == Vector2.zero)
        {
            if (sr.flipX)
            {
                stick = new Vector2(1, 0);
            }
            else
            {
                stick = new Vector2(-1, 0);
            }
        }

        fighter.direction = stick;

        Vector2 VELOCITY = stick.normalized * chargePower;
        FTools.PlaySound("charge0", 0.4f);
        VELOCITY = stick.normalized * chargePower;
        FTools.PlaySound("blast0", 0.4f);

        float timer = chargeTime;

        Hit h = Hit.CreateHitbox(fighter, transform.position, 10);
        h.transform.rotation = transform.rotation;
        h.transform.localScale = Vector3.one * 2f;
        h.direction = VELOCITY;
        h.stayTime = timer;
        h.transform.parent = transform;
        h.transform.localPosition = new Vector3(0, 0, 0);
        h.destroyOnHit = true;
        h.destroyObject = true;
        h.power = 4;
        h.damage = 5;

        // The loop ends early once the hitbox is gone or destroyed (it is set to destroy on hit),
        // and the velocity is then zeroed.
        while (timer > 0 && h != null)
        {
            timer -= Time.deltaTime;
            rig.velocity = VELOCITY;
            if (h == null || h.gameObject == null || h.destroyed)
            {
                break;
            }
            yield return 1;
        }
        rig.velocity = Vector2.zero;
        kicking = false;

    }

    /// <summary>
    /// Works like Shoot, but with a short punch hitbox 0.5 units out, moved 0.5 back in z, at speed
    /// 10 and lasting only 0.1 seconds.
    /// </summary>
    IEnumerator Punch(Vector2 stick)
    {
        shooting = true;
        yield return 1;
        FTools.PlaySound("blast2", 0.4f);
        if (stick.magnitude == 0)
        {
            stick = fighter.direction;
        }
        Vector2 direction = stick.normalized;

        fighter.direction = direction;

        rig.velocity *= 0;
        rig.gravityScale = 0;

        Hit h = FTools.Create("Attacks/BufferPunch").GetComponent<Hit>();
        h.parent = fighter;
        h.transform.position = transform.position + (Vector3)direction * 0.5f + new Vector3(0, 0, -0.5f);
        h.hurtParent = false;
        h.stayTime = 0.1f;
        h.transform.up = direction;
        h.GetComponent<Rigidbody2D>().velocity = direction * 10;
        h.GetComponent<Rigidbody2D>().gravityScale = 0f;
        h.direction = direction;

        for (float t = 0.1f; t > 0; t -= Time.deltaTime)
        {
            fighter.direction = direction;
            rig.velocity *= 0;
            yield return 1;
        }
        shooting = false;
    }
    /// <summary>
    /// Creates a slash for 0.1 seconds and keeps its position, rotation and hit direction following
    /// a stick direction that turns toward live left-stick input.
    /// </summary>
    IEnumerator _Punch(Vector2 stick)
    {
        if (stick == Vector2.zero)
        {
            if (sr.flipX)
            {
                stick = new Vector2(1, 0);
            }
            else
            {
                stick = new Vector2(-1, 0);
            }
        }

        FTools.PlaySound("slash0", 0.4f);

        float timer = 0.1f;

        GameObject h = FTools.Create("Attacks/Slash");
        h.GetComponentInChildren<Hit>().parent = fighter;
        h.transform.parent = transform;
        h.transform.position = transform.position + (Vector3)stick.normalized * 1;
        h.transform.right = -stick;
        h.GetComponentInChildren<Hit>().damage *= 0.3f;
        h.GetComponentInChildren<Hit>().power *= 3f;

        rig.gravityScale = 0;
        rig.velocity *= 0;
        while (timer > 0)
        {
            rig.velocity *= 0;
            if (Controls.LStick(player) != Vector2.zero)
            {
                Vector2 prevStick = stick.normalized;
                // The stick moves toward the input at 8 units per second. If its length shrinks,
                // half of the shortfall is added back along the old direction and half along the
                // new one. For example, a length of 0.8 gives 0.1 along each.
                stick = Vector2.MoveTowards(stick, Controls.LStick(player), Time.deltaTime * 8);
                float rest =  1 - stick.magnitude;
                if(rest> 1)
                {
                    stick = stick.normalized;
                } else
                {
                    stick += prevStick * rest / 2;
                    stick += stick.normalized * rest/2;
                }
            }
            ResetGravityScale();
            fighter.direction = stick;
            if(h != null)
            {
                h.transform.position = transform.position + (Vector3)stick.normalized * 1;
                h.transform.right = -stick;
                h.GetComponentInChildren<Hit>().direction = stick;
            }
            yield return 1;
            timer -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Ensures the particles exist, stops them, empties the queue and clears the animation flags,
    /// so nothing carries over past a reset.
    /// </summary>
    protected override void ChildReset()
    {
        InitParticles();
        p_ready.Stop();
        p_launch.Stop();
        p_charged.Stop();
        buffer.Clear();
        kicking = false;
        shooting = false;
    }

    /// <summary>
    /// Replays the queue front-first until it is empty, then makes the fighter helpless.
    /// </summary>
    IEnumerator LaunchBuffer()
    {
        GameObject go = null;
        if(buffer.Count > 0)
        {
            p_launch.Play();
            yield return 1;
            // The freeze grows with the queue size: 15 moves give 0.15 seconds, 5 moves are
            // clamped up to 0.1 and 30 moves are clamped down to 0.25.
            FFF.ScreenFreeze(Mathf.Clamp(buffer.Count / 10f * 0.1f, 0.1f, 0.25f));
            go = FTools.Create("Effects/BufferGo");
            go.transform.parent = transform;
            go.transform.localPosition = new Vector3(0,0,0.5f);
            go.GetComponent<ParticleSystem>().startColor = CharacterColors.inst.colors[fighter.player - 1];
            // Registering the effect in destroyOnReset removes it on reset even if this coroutine
            // never reaches its own Destroy call.
            destroyOnReset.Add(go);
        }
        while(buffer.Count > 0)
        {
            // Removing each move before running it means the list always holds only the moves
            // still waiting.
            int doThing = buffer[0];
            buffer.RemoveAt(0);
            rig.velocity *= 0;

            IEnumerator doRtn = null;
            switch(doThing)
            {
                case 0:
                    doRtn = Shoot(Controls.LStick(fighter.player));
                    break;
                case 1:
                    doRtn = Lunge(Controls.LStick(fighter.player));
                    break;
                case 2:
                    doRtn = Punch(Controls.LStick(fighter.player));
                    break;
            }

            // After each move there is a 0.16-second still pause. Pressing X, Y or B during the
            // move shortens the pause to 0.03.
            float timer = 0.16f;
            if(doRtn!=null)
            {
                fighter.currentState = Fighter.State.Aerial;
                fighter.BeginOverridingMovement(true);
                while (doRtn.MoveNext())
                {
                    if(Controls.ButtonDown("X",fighter.player) || Controls.ButtonDown("Y", fighter.player) || Controls.ButtonDown("B",fighter.player))
                    {
                        timer = 0.03f;
                    }
                    yield return 1;
                }
            }

            while(timer > 0)
            {
                rig.velocity *= 0;
                timer -= Time.deltaTime;
                yield return 1;
            }

            // A short freeze and a launch burst mark each step between moves; none is played after
            // the last one.
            if(buffer.Count > 0)
            {
                FFF.ScreenFreeze(0.04f);
                p_launch.Play();
            }
        }
        if(go!=null)
        {
            Destroy(go);
        }
        fighter.MakeHelpless();
    }


    /// <summary>
    /// X, Y and B queue codes 0 (shot), 1 (lunge) and 2 (punch), which LaunchBuffer maps back to
    /// those coroutines. RB launches.
    /// </summary>
    protected override IEnumerator X(Vector2 stick)
    {
        return DoBufferMove(0, "X", stick);
    }

    protected override IEnumerator Y(Vector2 stick)
    {
        return DoBufferMove(1, "Y", stick);
    }

    protected override IEnumerator B(Vector2 stick)
    {
        return DoBufferMove(2, "B", stick);
    }

    protected override IEnumerator RB(Vector2 stick)
    {
        return DoBufferMove(-1, "RB", stick);
    }

    /// <summary>
    /// Queued move codes, appended by DoBufferMove and read from index 0 by LaunchBuffer and the
    /// AI.
    /// </summary>
    public List<int> buffer = new List<int>();
}
