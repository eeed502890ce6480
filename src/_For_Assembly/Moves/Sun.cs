/*
 * Gives a fighter three charge-and-release specials and AI guidance for one of them. X, Y and B
 * share one pattern: set charging so ChildUpdate shows the charge animation, add up a timer while
 * the button is held up to a cap, turn timer / cap into a factor x from 0 to 1, then spawn a Hit
 * prefab whose damage, power and scale grow with x. X and B hold the fighter still while charging,
 * Y lets it steer, and each finished attack calls MakeHelpless. Init adjusts movement stats and
 * sets the X and B cooldowns.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Sun : MoveSet {
    /// <summary>
    /// True while any of the three specials is charging; ChildUpdate plays the charge animation
    /// from it and ChildReset clears it.
    /// </summary>
    private bool charging;

    /// <summary>
    /// Lengthens float time, trades jump height for a longer jump hold, and lets all three specials
    /// drive movement themselves.
    /// </summary>
    protected override void Init() {
        mStats.floatTime = 4.5f;
        mStats.jump *= 0.65f;
        mStats.jumpHold *= 1.25f;

        B_overrideMovement = true;
        X_overrideMovement = true;
        Y_overrideMovement = true;

        X_cooldown = 0.3f;
        B_cooldown = 0.5f;
    }

    public override void InformAI() {
        fighter.ai.Add(new AI_AU_Generic_StickFreedom("X", 2f, true));
        fighter.ai.Add(new AI_AU_Generic_StickFreedom("B", 8f, true));
        fighter.ai.Add(new AU_SunY());
    }

    protected override void ChildUpdate() {
        if (charging) {
            anim.SetAnimation("charge");
        } else {
            StandardAnimationUpdate();
        }
    }

    /// <summary>
    /// Charges while X is held for at most 0.3 s, then drops a SunBlast at the fighter; x = timer /
    /// 0.3, so a 0.15 s hold gives x = 0.5, adding 4 damage and 10 power and scaling the blast by
    /// 1.5, while a full hold adds 8 and 20 and doubles its size.
    /// </summary>
    protected override IEnumerator X(Vector2 stick) {
        charging = true;
        float max = 1f;
        float damagePlus = 8f;
        float powerPlus = 20f;
        float totalTime = 0.3f;

        float timer = 0f;
        // Stops the fighter at once; the loop below keeps easing any new velocity back to zero.
        rig.velocity = Vector2.zero;

        // st counts down to the next charge sound; starting at 0 makes the first sound play on the
        // first frame, then one every 0.25 s.
        float st = 0f;
        while (Controls.ButtonHold("X", player)) {
            st -= Time.deltaTime;
            if (st < 0f) {
                st += 0.25f;
                FTools.PlaySound("charge1", 0.4f);
            }
            rig.velocity = Vector2.Lerp(rig.velocity, Vector2.zero, Time.deltaTime * 12f);
            yield return 1;
            timer += Time.deltaTime;
            // Capping at totalTime ends the charge even if X is still held, so x never exceeds
            // max.
            if (timer >= totalTime) {
                timer = totalTime;
                break;
            }
        }

        float x = timer / totalTime;
        x *= max;

        Vector2 dir = new Vector2(-1f, 0f);
        if (sr.flipX) {
            dir = -dir;
        }

        if (Controls.LStick(player) != Vector2.zero) {
            dir = Controls.LStick(player).normalized;
        }

        charging = false;

        FTools.PlaySound("blast2", 0.4f);
        Hit blast = FTools.Create("Attacks/SunBlast").GetComponent<Hit>();
        blast.parent = fighter;
        blast.transform.position = transform.position;
        blast.hurtParent = false;
        blast.damage += damagePlus * x;
        blast.power += powerPlus * x;
        blast.transform.localScale *= (1 + x);

        Xt = X_cooldown;
        fighter.MakeHelpless();
    }

    /// <summary>
    /// Beam special: the fighter keeps moving while charging for 0.45 to 1.5 s, then a Sunshine
    /// hit, parented to the fighter, appears as a very tall strip that widens and then narrows.
    /// Example: release at 0.9 s gives x = 0.6, +4.2 damage, +6 power, and a beam lasting 0.42 s
    /// that widens toward 0.72.
    /// </summary>
    protected override IEnumerator Y(Vector2 stick) {
        charging = true;
        float max = 1f;
        float damagePlus = 7f;
        float powerPlus = 10f;
        float totalTime = 1.5f;
        float timer = 0f;

        float st = 0f;
        // The timer term keeps charging until 0.45 s even after Y is released, so a tap still
        // charges to x = 0.3.
        while (Controls.ButtonHold("Y", player) || timer < 0.45f) {
            st -= Time.deltaTime;
            if (st < 0f) {
                st += 0.25f;
                FTools.PlaySound("charge1", 0.4f);
            }
            // Unlike X and B, the fighter stays under Control_MoveHorizontal and
            // Control_MoveVertical while charging.
            fighter.Control_MoveHorizontal(9f, 90f, 0f);
            fighter.Control_MoveVertical(9f, 90f);
            yield return 1;
            timer += Time.deltaTime;
            if (timer >= totalTime) {
                timer = totalTime;
                break;
            }
        }
        if (timer < 0.45f) {
            charging = false;
            yield break;
        }

        float x = timer / totalTime;
        // t keeps the raw fraction for the beam duration before x is scaled by max.
        float t = x;
        x *= max;

        Vector2 dir = new Vector2(-1f, 0f);
        if (sr.flipX) {
            dir = -dir;
        }

        if (Controls.LStick(player) != Vector2.zero) {
            dir = Controls.LStick(player).normalized;
        }

        charging = false;

        FTools.PlaySound("blast2", 0.4f);
        Hit blast = FTools.Create("Attacks/Sunshine").GetComponent<Hit>();
        blast.parent = fighter;
        blast.transform.position = transform.position;
        blast.hurtParent = false;
        blast.damage += damagePlus * x;
        blast.power += powerPlus * x;
        blast.transform.localScale *= (1 + x);

        Yt = Y_cooldown;

        // Width starts at zero and height at 1000; as a child of the fighter the beam moves with
        // it, and it is added to destroyOnNoAbility.
        blast.transform.localScale = new Vector3(0f, 1000f, 1f);
        blast.transform.parent = transform;
        destroyOnNoAbility.Add(blast.gameObject);

        // Beam lifetime is 0.7 s at full charge; the first three quarters widen it toward 0.3 +
        // 0.7x and the last quarter narrows it to zero, with gravity at 0.7 and horizontal drift
        // allowed throughout.
        float time = t * 0.7f;
        blast.stayTime = time;

        float timer2 = 0f;
        while (timer2 < time * 3 / 4) {
            rig.gravityScale = 0.7f;
            timer2 += Time.deltaTime;
            blast.transform.localScale = Vector3.Lerp(blast.transform.localScale, new Vector3(0.3f + x * 0.7f, 1000f, 1f), Time.deltaTime * 12f);
            fighter.Control_MoveHorizontal(mStats.aerialDash * 0.55f, 45f, 0f);
            yield return 1;
        }

        timer2 = 0f;
        while (timer2 < time * 1 / 4) {
            rig.gravityScale = 0.7f;
            timer2 += Time.deltaTime;
            blast.transform.localScale = Vector3.Lerp(blast.transform.localScale, new Vector3(0f, 1000f, 1f), Time.deltaTime * 32f);
            fighter.Control_MoveHorizontal(mStats.aerialDash * 0.55f, 45f, 0f);
            yield return 1;
        }

        // Removed at the end of the sweep, then the fighter is left helpless.
        Destroy(blast.gameObject);
        fighter.MakeHelpless();
    }

    protected override void ChildReset() {
        charging = false;
    }

    /// <summary>
    /// Fireball special: charges up to 0.5 s with the fighter held still, then fires a projectile
    /// from 1.5 units out along the aim. With x = timer / 0.5, a full charge gives speed 25, +10
    /// damage, +15 power and triple scale; a 0.25 s charge gives speed 20 and double scale.
    /// </summary>
    protected override IEnumerator B(Vector2 stick) {
        charging = true;
        float max = 1f;
        float damagePlus = 10f;
        float powerPlus = 15f;
        float totalTime = 0.5f;

        float timer = 0f;
        rig.velocity = Vector2.zero;
        float st = 0f;
        while (Controls.ButtonHold("B", player)) {
            st -= Time.deltaTime;
            if (st < 0f) {
                st += 0.25f;
                FTools.PlaySound("charge1", 0.4f);
            }
            rig.velocity = Vector2.Lerp(rig.velocity, Vector2.zero, Time.deltaTime * 12f);
            yield return 1;
            timer += Time.deltaTime;
            if (timer >= totalTime) {
                timer = totalTime;
                break;
            }
        }

        float x = timer / totalTime;
        x *= max;

        // Aim defaults to facing, left unless the sprite is flipped; any non-zero left stick
        // replaces it with its normalized direction.
        Vector2 dir = new Vector2(-1f, 0f);
        if (sr.flipX) {
            dir = -dir;
        }

        if (Controls.LStick(player) != Vector2.zero) {
            dir = Controls.LStick(player).normalized;
        }

        charging = false;

        FTools.PlaySound("blast2", 0.4f);
        Hit blast = FTools.Create("Attacks/Fireball").GetComponent<Hit>();
        blast.parent = fighter;
        blast.transform.position = transform.position + (Vector3)dir * 1.5f;
        blast.hurtParent = false;
        blast.stayTime = 4f;
        blast.GetComponent<Rigidbody2D>().velocity = dir * (15f + x * 10f);

        blast.damage += damagePlus * x;
        blast.power += powerPlus * x;
        blast.direction = dir;

        blast.transform.localScale *= (1 + x * 2);

        Bt = B_cooldown;
        fighter.MakeHelpless();
    }

    /// <summary>
    /// AI guidance for the beam: steer toward a point above the target and hold Y while still far
    /// from it.
    /// </summary>
    public class AU_SunY : AI_AbilityUnderstanding {
        public AU_SunY() {
            button = "Y";
        }

        protected override List<AI_ControlsDesire> _Output(Fighter me, Fighter target) {
            AI_ControlsDesire dirX;
            AI_ControlsDesire dirY;
            AI_ControlsDesire buttonDir;
            List<AI_ControlsDesire> output = new List<AI_ControlsDesire>();
            // Outputs nothing unless Y is already the current ability or the target is within 5
            // units horizontally.
            if (!me.GetCurrentAbilityButton().Equals("Y") && !(Mathf.Abs(me.transform.position.x - target.transform.position.x) < 5f)) {
                return output;
            }

            // Aims 2 units above the target but never below the fighter's own height, so it never
            // steers downward.
            Vector2 t = target.transform.position + Vector3.up * 2f;
            if (me.transform.position.y > t.y) {
                t.y = me.transform.position.y;
            }
            Vector2 v = t - (Vector2)me.transform.position;
            dirX = new AI_ControlsDesire("L_X", v.normalized.x);
            output.Add(dirX);
            dirY = new AI_ControlsDesire("L_Y", v.normalized.y);
            output.Add(dirY);

            // Holds Y only while more than 1 unit from that point; once close, Y is released,
            // which fires the beam.
            if (Vector2.Distance(me.transform.position, t) > 1f) {
                buttonDir = new AI_ControlsDesire(button, 1f);
                output.Add(buttonDir);
            }
            return output;
        }
    }
}
