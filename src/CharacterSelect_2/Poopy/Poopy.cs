/*
 * Moveset for a fighter that plays with a throwable toy: B throws it, Y dashes toward it with a
 * bite the player can steer, and X charges into one or three bite lunges and leaves any held toy
 * in place. The fields hasToy and lastThrown are shared by every move and by the AI helper: a
 * throw or drop clears hasToy and stores the new toy object. The toy comes back when the fighter
 * touches it after 0.4 s, when it is over 2 s old and the fighter stands on ground, or whenever
 * lastThrown reads null. ChildUpdate runs every frame to handle that recovery, pick the animation
 * and steer the active launch bite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Poopy : MoveSet
{
    GameObject lastThrown;
    /// <summary>
    /// Seconds since the last throw or drop, reset to 0 by B and X; it gates pickup at 0.4 s and
    /// the automatic return at 2 s.
    /// </summary>
    float timeSinceThrow;
    public SpriteRenderer bonesr;

    AudioClip slashSound;

    GameObject jetGo;
    GameObject jetCharge;

    /// <summary>
    /// Starts holding the toy. Movement stats are scaled in place, so a base jump of 10 becomes 7
    /// and a base aerial dash of 10 becomes 4.
    /// </summary>
    protected override void Init()
    {
        hasToy = true;

        Y_overrideMovement = true;
        slashSound = FTools.GetClip("slash0");

        X_overrideMovement = true;

        B_overrideMovement = true;
        B_cooldown = 0.8f;

        X_cooldown = 0.1f;

        fighter.GetMoveStats().floatTime = 0;
        MoveStats m = fighter.GetMoveStats();
        m.dash *= 1.1f;
        m.aerialDash *= 0.4f;
        m.jump *= 0.7f;
    }

    /// <summary>
    /// Registers this character's AI behaviours: the toy helper plus four X attack entries, two
    /// directions each with the values 5 and 7.
    /// </summary>
    public override void InformAI()
    {
        fighter.ai.Add(new AU_PoopyBY(this));
        fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.left, 20, 5, false, Vector2.left));
        fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.right, 20, 5, false, Vector2.right));
        fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.left, 20, 7, true, Vector2.left));
        fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.right, 20, 7, true, Vector2.right));
        fighter.ai.Add(new AU_PoopyBY(this));
    }

    public GameObject Toy()
    {
        return lastThrown;
    }

    /// <summary>
    /// AI rules for the toy: recover toward the stage when falling, dash to pick the toy up when it
    /// lies toward the enemy, and otherwise throw it at the enemy.
    /// </summary>
    public class AU_PoopyBY : AI_AbilityUnderstanding
    {
        private Poopy poopy;
        public AU_PoopyBY(Poopy _poopy)
        {
            poopy = _poopy;
        }
        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target)
        {
            List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();

            Vector2 toEnemy = target.transform.position - me.transform.position;

            // Recovery branch, entered only when the fighter is airborne and CheckGround(false, 0,
            // 200) reports false.
            if(!me.CheckGround(false, 0, 200) && !me.Grounded())
            {
                //BY leet dive
                StageNode n = StageNodeMap.ClosestNode(me.transform.position);
                if(n != null)
                {
                    Vector2 nodeStep = n.Position() - (Vector2)me.transform.position;
                    // Acts only once no jump is left and the fighter is no longer rising faster
                    // than 4; toEnemy plays no part in this branch.
                    if (!me.HasAnotherJump() && me.Rig().velocity.y <= 4)//close to edge
                    {

                        // A toy above the fighter is a way back up, so Y dashes toward it;
                        // otherwise the toy is thrown toward the nearest stage node.
                        if(poopy.Toy() != null && poopy.Toy().transform.position.y > me.transform.position.y)
                        {
                            output.Add(new AI_ControlsDesire("Y", 1));
                        }
                        else
                        {
                            output.Add(new AI_ControlsDesire("B", 1));
                            output.Add(new AI_ControlsDesire("L_X", nodeStep.x));
                            output.Add(new AI_ControlsDesire("L_Y", nodeStep.y));
                        }
                    }
                }
            }
            else if (poopy.Toy() != null && !poopy.hasToy)
            {
                //pick it up
                Vector2 pickup = poopy.Toy().transform.position - me.transform.position;
                // A dot product above 0.8 means the toy lies within about 37 degrees of the
                // enemy's direction. With the toy 4 units away the enemy must be closer than 6. Y
                // is skipped while already held so the AI presses it again instead of holding it.
                if (Vector2.Dot(pickup.normalized, toEnemy.normalized) > 0.8f
                    && toEnemy.magnitude < pickup.magnitude * 1.5f
                    && !Controls.ButtonAtAll("Y", me.player)
                    )
                {
                    output.Add(new AI_ControlsDesire("Y", 1));
                }
            }
            else
            {
                // Reached when grounded, or when the toy is held or missing; B then does nothing
                // unless hasToy is true.
                output.Add(new AI_ControlsDesire("B", 1));
                output.Add(new AI_ControlsDesire("L_X", toEnemy.x));
                output.Add(new AI_ControlsDesire("L_Y", toEnemy.y));
            }

            return output;
        }
    }

    /// <summary>
    /// Touching the toy after the 0.4 s grace period takes it back. A pickup in the air costs the
    /// fighter its recovery through MakeHelpless.
    /// </summary>
    public override void FriendlyTouch(Hit h)
    {
        if(timeSinceThrow > 0.4f && h.gameObject == lastThrown)
        {
            hasToy = true;
            Destroy(h.gameObject);
            Bt = 0;
            FTools.PlaySound("pickup0", 0.4f);
            if (!fighter.Grounded())
            {
                fighter.MakeHelpless();
            }
        }
    }


    protected override void ChildUpdate()
    {
        timeSinceThrow += Time.deltaTime;

        fighter.Grounded();
        // A toy older than 2 s returns by itself, but only while the fighter touches ground.
        if(timeSinceThrow > 2 && lastThrown != null && fighter.TouchingGround())
        {
            Destroy(lastThrown.gameObject);
            lastThrown = null;
            hasToy = true;
        }
        // Covers a toy destroyed elsewhere: Unity's null check treats a destroyed object as null,
        // so the toy counts as held again.
        if (lastThrown == null)
        {
            hasToy = true;
        }

        // The bone sprite mirrors the body sprite and shows only while the toy is held.
        bonesr.flipX = sr.flipX;
        bonesr.flipY = sr.flipY;
        bonesr.enabled = hasToy;

        if(fighter.GetCurrentAbility() == null)
        {
            biting = false;
            charging = 0;
        }

        // X sets charging to 0.2 on each frame of its charge, so the charge animation lasts
        // through the charge and 0.2 s past it.
        charging -= Time.deltaTime;

        if (biting)
        {
            anim.SetAnimation("bite", false);
        }
        else
        {
            if(charging > 0)
            {
                anim.SetAnimation("charge", false);
            }
            else
            {
                StandardAnimationUpdate("");
            }
        }

        // Once the launch bite from Y lands a hit, the fighter stops dead and steering ends. Until
        // then the left stick turns its direction by up to 4 units per second, renormalised to
        // length 1.
        if(last_launch_bite != null && last_launch_bite.isActiveAndEnabled)
        {
            if(last_launch_bite.HitsMade().Count > 0)//bite did stuff
            {
                last_launch_bite = null;
                rig.velocity *= 0;
                return;
            }

            if(Controls.LStick(player).magnitude > 0)
            {
                last_launch_bite.direction += Controls.LStick(player) * Time.deltaTime * 4;
                last_launch_bite.direction = last_launch_bite.direction.normalized;
            }
        }
    }

    bool biting;
    protected override void ChildReset()
    {
        biting = false;
    }

    bool hasToy;
    /// <summary>
    /// Throws the toy; does nothing if it is not held.
    /// </summary>
    protected override IEnumerator B(Vector2 stick)
    {
        if(!hasToy)
        {
            yield break;
        }
        hasToy = false;

        if(lastThrown != null)
        {
            Destroy(lastThrown.gameObject);
            lastThrown = null;
        }
        FTools.PlaySound("squeaker0", 0.4f);

        timeSinceThrow = 0;
        GameObject g = FTools.Create("Attacks/Squeaker");
        g.transform.position = transform.position;

        g.GetComponent<Hit>().parent = fighter;
        // A neutral stick throws straight up; otherwise only the stick's direction counts.
        if(stick.magnitude == 0)
        {
            stick = new Vector2(0, 1);
        }
        else
        {
            stick = stick.normalized;
        }
        // The extra 10 upward is added after scaling, so a neutral throw gives (0, 40) and a
        // rightward throw gives (30, 10).
        g.GetComponent<Rigidbody2D>().velocity = stick * 30 + new Vector2(0, 10);
        g.GetComponent<Rigidbody2D>().angularVelocity = 500;

        lastThrown = g;

        rig.velocity = Vector2.zero;
        // Sweeps fighter.direction through one full turn at 50 rad/s, taking about 0.13 s. It
        // starts at angle pi (facing left) when the sprite is not flipped.
        float t = 0;
        float final = Mathf.PI * 2;
        if (!sr.flipX)
        {
            t += Mathf.PI;
        }
        final += t;

        while(t < final)
        {
            t += Time.deltaTime * 50;
            fighter.direction = new Vector2(Mathf.Cos(t), Mathf.Sin(t));
            yield return 1;
        }
    }

    bool noHelplessAfterY;
    /// <summary>
    /// Launches at 35 toward the thrown toy with a bite hitbox that ChildUpdate can steer; does
    /// nothing if no toy is out.
    /// </summary>
    protected override IEnumerator Y(Vector2 stick)
    {
        if(lastThrown == null)
        {
            yield break;
        }

        noHelplessAfterY = false;

        FTools.PlaySound("woof0", 0.4f);
        float power = 35;

        Vector2 target = lastThrown.transform.position;

        Vector2 towards = (target - (Vector2) transform.position);

        rig.velocity = towards.normalized * power;
        fighter.direction = rig.velocity.normalized;

        // The multiplier 1.0 would give power 15, but the next line raises it to 17. The hitbox is
        // stored so ChildUpdate can steer it.
        Hit h = MakeBiteHitbox(rig.velocity.normalized, 0.5f, 1.0f);
        h.power = 17;
        h.radialPortion = 0.05f;
        last_launch_bite = h;

        float t = 0.3f;
        while(t > 0)
        {
            yield return 1;
            rig.gravityScale = 1;
            t -= Time.deltaTime;
        }

        if(noHelplessAfterY)
        {
            noHelplessAfterY = false;
        }
    }

    float charging;
    /// <summary>
    /// Charge-and-bite attack that also drops a held toy where the fighter stands.
    /// </summary>
    protected override IEnumerator X(Vector2 stick)
    {
        float chargeTime = 1;
        float chargeTimeSpeed = 6;
        // chargeTime starts at 1 and grows 6 per second, so the charge lasts at least 0.15 s
        // (until 1.9) even after a tap. Holding X reaches 3 after about 0.33 s and gives three
        // bites instead of one.
        while ((chargeTime < 3 && Controls.ButtonAtAll("X", player)) || chargeTime < 1 + 0.15f * chargeTimeSpeed)
        {
            rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 50);
            yield return 1;
            charging = 0.2f;
            chargeTime += Time.deltaTime * chargeTimeSpeed;
        }
        int numbites = 1;
        if (chargeTime >= 3)
        {
            numbites = 3;
        }

        biting = true;

        // A held toy is left in place with no velocity and a slow spin, becoming the target for Y.
        if(hasToy)
        {
            hasToy = false;

            if (lastThrown != null)
            {
                Destroy(lastThrown.gameObject);
                lastThrown = null;
            }
            
            timeSinceThrow = 0;
            GameObject g = FTools.Create("Attacks/Squeaker");
            g.transform.position = transform.position;

            g.GetComponent<Hit>().parent = fighter;
            g.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            g.GetComponent<Rigidbody2D>().angularVelocity = 100;

            lastThrown = g;
        }

        // Each bite lunges at 18 toward the facing side: flipX true means right, false means left.
        // A bite hitbox at multiplier 0.45 gives power 6.75.
        for (int i = 0; i < numbites; i++)
        {
            float power = 18;
            FTools.PlaySound("bite0", 0.4f);
            Vector2 towards = new Vector2(1, 0);
            if(!sr.flipX)
            {
                towards = -towards;
            }
            fighter.direction = towards;
            rig.velocity = towards * power;

            MakeBiteHitbox(rig.velocity, 0.35f, 0.45f);
            anim.SetAnimation("bite", true);

            // Gravity is off for the 0.2 s lunge, and the fighter brakes during its last 0.1 s.
            float t = 0.2f;
            while (t > 0)
            {
                rig.gravityScale = 0;
                yield return 1;
                t -= Time.deltaTime;
                if (t < 0.1f)
                {
                    rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 50);
                }
            }
            // Between bites a stick push beyond 0.6 turns the fighter, so later bites of a triple
            // can go the other way.
            if(Controls.LStick(player).x < -0.6f)
            {
                sr.flipX = false;
            }
            else if (Controls.LStick(player).x > 0.6f)
            {
                sr.flipX = true;
            }
        }

        rig.gravityScale = 1;

        // After the bites the fighter stops, and movement stays overridden for up to 0.3 s or
        // until landing.
        float t2 = 0.3f;
        rig.velocity *= 0;
        while(t2 > 0)
        {
            fighter.BeginOverridingMovement(false);
            yield return 1;
            if(fighter.Grounded())
            {
                break;
            }
            t2 -= Time.deltaTime;
        }

        anim.SetAnimation("idle", false);
        biting = false;
    }

    protected override void CancelX()
    {
        biting = false;
    }

    Hit lastbite;
    private Hit last_launch_bite;

    /// <summary>
    /// Keeps at most one bite hitbox by destroying the previous one. The hitbox is parented at
    /// local zero so it travels with the fighter. Power is 15 times mult, and damage is scaled by
    /// the same factor.
    /// </summary>
    private Hit MakeBiteHitbox(Vector3 direction, float stayTime, float mult = 1f)
    {
        if(lastbite != null)
        {
            Destroy(lastbite.gameObject);
        }

        Hit hit = Hit.CreateHitbox(fighter, transform.position, 10);
        hit.transform.rotation = transform.rotation;
        hit.transform.localScale = Vector3.one * 2;
        hit.direction = direction;
        hit.stayTime = stayTime;

        hit.transform.parent = transform;
        hit.transform.localPosition = new Vector3(0, 0, 0);
        hit.destroyOnHit = true;
        hit.destroyObject = true;

        hit.power = 15 * mult;
        hit.damage *= mult;

        lastbite = hit;
        return hit;
    }
}
