/*
 * A Goblin move set. Init scales down the base stats. B throws a cherry bomb, and pressing B again
 * detonates it. X throws a knife. Y inflates a balloon whose explosion power grows with how long Y
 * is held. Both throws spin fighter.direction through one full turn before finishing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Goblin : MoveSet
{
    /// <summary>
    /// Holds the bomb from the last B throw, so the next B detonates it instead of throwing
    /// another. It is cleared on detonation.
    /// </summary>
    CherryBomb thrown = null;
    protected override void Init()
    {
        // Stats are scaled relative to their current values; for example, jump drops to 75%.
        mStats.floatTime = 0;
        mStats.dash *= 0.8f;
        mStats.aerialDash *= 0.7f;
        mStats.jump *= 0.75f;
        Y_overrideMovement = true;
    }

    public override void InformAI()
    {
        fighter.ai.Add(new AI_AU_Generic_StickFreedom("X", 10, true));
        fighter.ai.Add(new AI_AU_DirectedAttack("Y", Vector2.up, 30, 6, false, Vector2.zero));
    }

    protected override void ChildUpdate()
    {
        StandardAnimationUpdate("");
    }

    protected override IEnumerator B(Vector2 stick)
    {
        // If a bomb is still out, this press explodes it, calls MakeHelpless and spawns the grab
        // effect, and then the coroutine ends without throwing.
        if (thrown != null)
        {
            thrown.Explode();
            thrown = null;
            fighter.MakeHelpless();
            FTools.Create("Effects/Grab").transform.position = transform.position;

            Bt = 0.5f;
            yield break;
        }

        FTools.PlaySound("drop0", 0.4f);

        float t = 0;
        float tt = Mathf.PI * 2;
        float front_rot = 0;
        // The spin starts at angle pi, direction (-1, 0), when the sprite is not flipped. It
        // always sweeps exactly 2 pi, which takes about 0.126 s at 50 radians per second.
        if (!sr.flipX)
            front_rot = Mathf.PI;
        t += front_rot;
        tt += front_rot;

        GameObject cherryBomb = FTools.Create("Attacks/CherryBomb");
        cherryBomb.transform.position = transform.position;
        // A grounded throw gets 6 units of upward lift and an airborne throw gets 15, on top of
        // the fighter's velocity and stick times 10. Standing still on the ground with the stick
        // at (1, 0) gives (10, 6).
        if(fighter.Grounded())
            cherryBomb.GetComponent<Rigidbody2D>().velocity = rig.velocity + new Vector2(0, 6) + stick * 10;
        else
            cherryBomb.GetComponent<Rigidbody2D>().velocity = rig.velocity + new Vector2(0, 15) + stick * 10;
        cherryBomb.GetComponent<Rigidbody2D>().gravityScale = 0.9f;
        cherryBomb.GetComponent<Rigidbody2D>().angularVelocity = 200;
        thrown = cherryBomb.GetComponent<CherryBomb>();
        // The goblin's own velocity is zeroed, so it hangs in place during the spin.
        rig.velocity = Vector2.zero;
        while (t < tt)
        {
            t += Time.deltaTime * 50f;
            fighter.direction = new Vector2(Mathf.Cos(t), Mathf.Sin(t));
            yield return 1;
        }
        Bt = 0.02f;
    }

    protected override IEnumerator X(Vector2 stick)
    {
        FTools.PlaySound("throw0", 0.4f);

        float t = 0;
        float tt = Mathf.PI * 2;
        float front_rot = 0;
        if (!sr.flipX)
            front_rot = Mathf.PI;
        t += front_rot;
        tt += front_rot;

        // A near-neutral stick (magnitude under 0.1) falls back to the movement direction. Unity
        // normalizes a zero velocity to a zero vector.
        if (stick.magnitude < 0.1f)
            stick = rig.velocity.normalized;

        stick = ForceDirection(stick).normalized;


        GameObject knife = FTools.Create("Attacks/Knife");
        knife.transform.position = transform.position;
        knife.GetComponent<Hit>().parent = fighter;
        knife.GetComponent<Rigidbody2D>().velocity = stick * 25;
        knife.GetComponent<Rigidbody2D>().angularVelocity = 500;
        rig.velocity = Vector2.zero;
        while (t < tt)
        {
            t += Time.deltaTime * 50f;
            fighter.direction = new Vector2(Mathf.Cos(t), Mathf.Sin(t));
            yield return 1;
        }
        Xt = 0.15f;
    }
    protected override IEnumerator Y(Vector2 stick)
    {
        GameObject balloon = FTools.Create("Attacks/Balloon");
        balloon.transform.localScale = Vector3.zero;
        balloon.GetComponent<Hit>().parent = fighter;
        balloon.transform.position = transform.position + new Vector3(0, 1f, 0.2f);
        // The balloon is parented to the goblin so it follows it while charging. It is also
        // registered in both cleanup lists.
        balloon.transform.parent = transform;
        destroyOnNoAbility.Add(balloon);
        destroyOnReset.Add(balloon);

        float full_t = 2;
        float t = full_t;
        float ft = 0.2f;
        float min_t = 0.5f;
        rig.velocity = new Vector2(rig.velocity.x, 0);
        // The charge lasts at most 2 s while Y is held. It always lasts at least 0.5 s, even if Y
        // is released at once.
        while (t > 0 && (Controls.ButtonHold("Y", player) || min_t > 0))
        {
            min_t -= Time.deltaTime;
            // The scale eases toward 1.15, pulsing by plus or minus 0.1.
            balloon.transform.localScale = Vector3.Lerp(balloon.transform.localScale,
                Vector3.one * (1.15f + Mathf.Sin(Time.timeSinceLevelLoad * 4) * 0.1f), Time.deltaTime * 12);
            //the longer you hold the bigger the boom

            //sound
            ft -= Time.deltaTime;
            if(ft <= 0)
            {
                // Adding 0.2 rather than resetting the timer keeps the charge sound at a steady
                // 0.2 s interval.
                ft += 0.2f;
                FTools.PlaySound("charge1", 0.4f).pitch = 0.7f;
            }


            t -= Time.deltaTime;
            yield return 1;

            //fall down slowly
            rig.velocity += new Vector2(0, 10 * Time.deltaTime);
            fighter.Control_MoveHorizontal(mStats.aerialDash * 0.4f, 20, 0);
        }



        //explosion

        float mag = (full_t - t) / full_t;
        // mag is the charged fraction of 2 s. For example, releasing after 1.5 s leaves t at 0.5,
        // which gives 0.75. t can dip below zero on the last frame, and the clamp keeps mag at or
        // below 1.
        mag = Mathf.Clamp(mag, 0, 1);

        balloon.GetComponent<AnimSet>().SetAnimation("explode", false);
        t = 0.15f;//time to explode
        while (t > 0)
        {
            t -= Time.deltaTime;
            yield return 1;
        }

        Hit hit = FTools.Create("Hitboxes/Goblin Balloon Explosion").GetComponent<Hit>();
        hit.parent = fighter;
        hit.hurtParent = false;
        hit.transform.position = balloon.transform.position;
        // Power ranges from 50% with no charge to 100% at full charge. A mag of 0.75 gives 0.875.
        hit.power *= 0.5f + (mag * 0.5f);


        fighter.MakeHelpless();
    }
}
