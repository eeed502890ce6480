/*
 * Gives a fighter a jet moveset built from coroutines that the MoveSet base runs for each button.
 * X fires a bullet from a standing start. B launches a ground missile or drops an air bomb. Y runs
 * up to three charge-and-launch cycles. The collision callback and the Y coroutine share
 * `launchVelocity`, `CRASHED` and `CRASH_CONTACT`: Y records the velocity it forces, and the
 * callback marks a crash when a contact is hit hard enough. Init loads the effects and sounds and
 * scales the fighter's movement stats.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/* Jet move set.

Controls:
	X:	Shoot
		Fires a bullet in the direction faced.

	Y:	Fly
		Charge up, then launch in the held direction. Keep holding Y to chain up to three launches.


	B:	Bomb
		On the ground: a missile along the ground.
		In the air: drop a bomb.
*/
public class F22 : MoveSet
{
    // Bomb dropping
    AudioClip chargeSound;
    AudioClip goSound;
    AudioClip dropSound;
    AudioClip shootSound;

	GameObject jetGo;
	GameObject jetCharge;
	Vector2 CRASH_CONTACT;
	/// <summary>
	/// Set by the collision callback between frames and read by the Y coroutine after each yield.
	/// </summary>
	bool CRASHED = false;
	Vector2 launchVelocity;
	/// <summary>
	/// Compared with the launch speed into the surface, taken along the inverse contact normal.
	/// </summary>
	float CRASH_THRESHOLD = 30f;

    protected override void Init()
    {
        Y_overrideMovement = true;
        Y_canGrabLedge = false;
        jetGo = Resources.Load<GameObject>("Effects/JetEngineGo");
        jetCharge = Resources.Load<GameObject>("Effects/JetEngineCharge");
        chargeSound = FTools.GetClip("charge0");
        goSound = FTools.GetClip("blast0");
        X_overrideMovement = false;
        
        Y_canCancel = true;
        X_cancelable = true;
        B_cancelable = true;

        dropSound = FTools.GetClip("drop0");
        shootSound = FTools.GetClip("shoot0");


        // Aerial dash becomes 25% stronger. Jump drops to 70%, and jump hold rises by 1/0.7 (about
        // 1.43×).
        mStats.aerialDash *= 1.25f;

        mStats.jump *= 0.7f;
        mStats.jumpHold /= 0.7f;
        mStats.floatTime = 2f;
    }

    public override void InformAI()
    {
    	Debug.Log("Adding AI ability understandings.");
    	fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.left, 12f, 4f, false, Vector2.left));
    	fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.right, 12f, 4f, false, Vector2.right));
    	fighter.ai.Add(new AI_AU_Generic_StickFreedom("Y", 8f, false));
    }
    /* B: Bomb */

    #region Move B
    protected override IEnumerator B(Vector2 stick)
    {
        float t = 0.5f; // (How long the hitbox lasts)



        // Left off or Right. While on Ground: Bullet Missile
        if (fighter.Grounded())
        {
            // A neutral stick aims the missile the way the sprite faces: flipX gives +1 (right),
            // otherwise -1 (left).
            if(stick.x == 0f)
            {
            	if(sr.flipX)
            	{
                	stick.x = 1f;
                }
                else
                {
                	stick.x = -1f;
                }
            }
            // The missile only travels horizontally, so any vertical input is dropped before
            // normalizing.
            stick.y = 0f;
            Vector2 vel = stick.normalized;
            Hit h = Hit.CreateHitbox(Resources.Load<GameObject>("Hitboxes/Missile"), fighter, transform.position, 4f);
            h.GetComponent<Missile>().direction = vel;
            FTools.PlaySound(dropSound);

            // Holds the move for up to 0.5 s, or less if the hitbox object is destroyed first
            // (Unity compares destroyed objects equal to null).
            while (h != null && t > 0f)
            {
                t -= Time.deltaTime;
                yield return 1;
            }
        }
        // While not on ground: Bomb
        else // While in the air: Bomb.
        {
            Hit h = Hit.CreateHitbox(Resources.Load<GameObject>("Hitboxes/Bomb"), fighter, transform.position, 4f);
            FTools.PlaySound(dropSound);
            while (h != null && t > 0f)
            {
                t -= Time.deltaTime;
                yield return 1;
            }
        }
    }
    #endregion

    #region Move X

    protected override IEnumerator X(Vector2 stick)
    {

        // Create a bullet that moves in the direction we're facing
        Vector2 VELOCITY = new Vector2(-30f, 0f);
        // Unflipped the bullet goes left at 30, and flipX sends it right. It spawns one unit ahead
        // along that direction.
        if (sr.flipX)
        {
            VELOCITY = -VELOCITY;
        }
        Hit h = Hit.CreateHitbox(Resources.Load<GameObject>("Hitboxes/Bullet"), fighter, (Vector2)transform.position + VELOCITY.normalized + new Vector2(0f, 0f), 2f);
        h.GetComponent<Rigidbody2D>().velocity = VELOCITY;
        FTools.PlaySound(shootSound);

        // A short 0.02 s hold before the move ends.
        float t = 0.02f;
        while(t > 0f)
        {
        	t -= Time.deltaTime;
        	yield return 1;
        }
    }
    #endregion

    /* Y: Flying */

    #region Collision Stuff
    void OnCollisionEnter2D(Collision2D collision)
    {
        // We hit something hard!~
        if (Vector2.Dot(-collision.contacts[0].normal.normalized, launchVelocity) > CRASH_THRESHOLD) // Going some 30
        {
            // A head-on launch at 40 gives 40 > 30 and crashes, while hitting a wall 45° off gives
            // about 28.3 and does not.
            CRASHED = true;
            CRASH_CONTACT = collision.contacts[0].point;
        }
    }

    #endregion
    #region Move Y
    protected override IEnumerator Y(Vector2 stick)
    {
        float fullChargeTimer = 0.3f; // How long we charge before being locked into place until we Launch
        float speed = 40f;
        float fullTimer = 0.25f; // How long we'll stay in a single direction (LAUNCH!)

        CRASHED = false;

        launchVelocity = Vector2.zero;

        bool no_helpless = false;
        // Each pass charges, then launches. After a pass, speed grows ×1.4 and charge time shrinks
        // by 0.08, giving speeds 40, 56, 78.4 and charge times 0.3, 0.22, 0.14 s.
        for (int i = 0; i < 3; i++)
        {
            float chargeTimer = fullChargeTimer;

            // if we're not pressing any direction,
            if (stick == Vector2.zero)
            {
                // A neutral stick launches the jet the way it faces.
                if (sr.flipX)
                {
                    stick = new Vector2(1f, 0f);
                }
                else
                {
                    stick = new Vector2(-1f, 0f);
                }
            }
            Vector2 VELOCITY = stick.normalized * speed;
            GameObject purple_engines = GameObject.Instantiate(jetCharge);
            purple_engines.transform.parent = sr.transform;
            purple_engines.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            destroyOnNoAbility.Add(purple_engines);

            FTools.PlaySound(chargeSound);
            while (chargeTimer > 0f)
            {
                chargeTimer -= Time.deltaTime;
                // During the charge the aim follows the left stick, and a neutral stick keeps the
                // last aim. Velocity is zeroed so the jet hangs in place, and the engine effect
                // sits 0.3 behind the aim.
                if (Controls.LStick(player) != Vector2.zero)
                {
                    stick = Controls.LStick(player);
                }
                purple_engines.transform.localPosition = (Vector3)(-stick.normalized * 0.3f) + new Vector3(0f, 0f, 0.1f);
                fighter.direction = stick;
                rig.velocity = Vector2.zero;
                yield return 1;
            }

            // Cleared again so contacts made while charging, still scored against the previous
            // launch's velocity, don't count as a crash.
            CRASHED = false;

            VELOCITY = stick.normalized * speed;
            FTools.PlaySound(goSound);
            Destroy(purple_engines);

            GameObject blue_engines = GameObject.Instantiate(jetGo);
            blue_engines.transform.parent = sr.transform;
            blue_engines.transform.localPosition = new Vector3(0f, 0f, 0.1f);
            destroyOnReset.Add(blue_engines);

            float timer = fullTimer;


            Hit h = Hit.CreateHitbox(fighter, transform.position, 10f);
            h.transform.rotation = transform.rotation;
            h.transform.localScale = Vector3.one * 2f;
            h.direction = VELOCITY;
            h.stayTime = timer;
            h.transform.parent = transform;
            h.transform.localPosition = new Vector3(0f, 0f, 0f);
            h.destroyOnHit = true;
            h.destroyObject = true;
            // Later launches hit harder: power 9/13/17 and damage 7/10/13 for passes 0/1/2.
            h.power = 9f + 4f * i;
            h.damage = 7f + 3f * i;
            bool breakout = false; // breakout if because we crashed into a thing like the ground, emit smoke.
            


            // Velocity is reapplied every frame so physics can't slow the launch. CRASHED is
            // tested after the yield because collision callbacks run between frames.
            while (timer > 0f && h != null)
            {
                timer -= Time.deltaTime;
                rig.velocity = VELOCITY;
                launchVelocity = VELOCITY;
                if(h == null || h.gameObject == null || h.destroyed)
                {
                	breakout = true;
                	break;
                }
                yield return 1;



                if (CRASHED)
                {
                    breakout = true;
                    break;
                }
            }
            Destroy(blue_engines);
            if (breakout || CRASHED)
            {
                // A crash stops the jet, spawns an explosion at the contact point and ends the
                // move, which then leaves the fighter helpless.
                if(CRASHED)
                {
                    rig.velocity = Vector2.zero;
                    // Do a little Positional Smoke effect down, 
                    GameObject ex = FTools.Create("Hitboxes/CrashExplosion");
                    ex.GetComponent<Hit>().transform.position = CRASH_CONTACT;
                    break;
                }
                
                // An early break without a crash knocks the jet back at 20% of its launch
                // velocity, locks actions out for 0.3 s and skips the helpless state.
                rig.velocity = -VELOCITY * 0.2f;
                no_helpless = true; // Dunno, maybe
                fighter.lockoutTimer = 0.3f; // can't use anything forawhile

                break;
            }

            // Another launch only follows while Y is still held.
            if (!Controls.ButtonHold("Y", fighter.player))
            {
                break;
            }
            rig.velocity = Vector2.zero;
            speed *= 1.4f;
            fullChargeTimer -= 0.08f;
        }
        if(!CRASHED)
        {
        	// Ending without a crash keeps 60% of the last velocity as drift.
        	rig.velocity *= 0.6f;
        }
        if (!no_helpless)
        {
            fighter.MakeHelpless();
        }
    }
    #endregion
}
