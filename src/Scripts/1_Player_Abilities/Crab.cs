using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/*
	Crab Move Set.


	X:	Slash
		Quick slash in the direction faced; an up slash when holding up.

	B:	Dig into ground.
		Move left or right underground while there's ground below, then burst out.

	Y:	Bubbles
		On the ground, blow bubbles; hold down for a big bubble.
		In the air, inflate a balloon that pops.


*/
public class Crab : MoveSet
{
	Vector3 spritehome;
	float basespd;
	private float underground_radius = 0.5f;
    private float underground_forgiveness = 0.05f;
    Collider2D underground_collider;

    bool slashing = false;
    bool dig = false;
    bool bubbling = false;


	LayerMask stagemask;

	#region Initialization
	protected override void Init()
	{
        mStats.aerialDash *= 0.5f;

        mStats.jump *= 0.7f;
        mStats.jumpHold *= 1.5f;

		X_cooldown = 0.05f;

        B_overrideMovement = true;

        spritehome = sr.transform.localPosition;

		Y_overrideMovement = false;

        stagemask = LayerMask.GetMask("Stage");

        basespd = mStats.dash;
    }

    public override void InformAI()
    {
    	Debug.Log("Adding AI ability understandings.");
    	fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.left, 20f, 4f, false, Vector2.left));
    	fighter.ai.Add(new AI_AU_DirectedAttack("X", Vector2.right, 20f, 4f, false, Vector2.right));
    }

	#endregion

	protected override void ChildUpdate()
	{
		// Start from the home position every frame so the bob offset never builds up over frames.
		Vector3 offset = spritehome;
        
        // When no ability is running, clear every state flag and turn the collider back on, so an
        // interrupted dig can't leave the crab without collision.
        if (!fighter.UsingAbility())
        {
            slashing = false;
            dig = false;
            bubbling = false;
            GetComponent<Collider2D>().enabled = true;
        }
		if(!slashing && !dig && !bubbling)
		{
            StandardAnimationUpdate("");
		}
		else
        {
            if (sr.GetComponent<AnimSet>().done)
            {
                slashing = false;
            }

            if (bubbling && rig.velocity.x != 0f && Controls.LStick(player).x != 0f) // If we're bubbling and moving,
            {
                // Worked numbers: sin ranges from -1 to 1, so sin - 0.01 floors to -1 whenever sin
                // is below 0.01 and to 0 otherwise. The sprite therefore alternates between its
                // home position and 1/16 of a unit lower.
                offset += new Vector3(0f, Mathf.FloorToInt((Mathf.Sin(Time.timeSinceLevelLoad * 10f)) - 0.01f) / 16f, 0f); // bob the sprite down by 1/16 of a unit
            }
        }

        if(bubbling)
        {
        	// Bubbling slows dash to 65% of the value read in Init. It is restored every frame, so
        	// basespd must stay the unmodified dash.
        	mStats.dash = basespd * 0.65f;
        }
        else
        {
        	mStats.dash = basespd;
        }

		// Recomputed every frame, so walking off a ledge switches Y to movement override even
		// mid-ability.
		Y_overrideMovement = !fighter.Grounded();
		sr.transform.localPosition = offset;
    }
    
    protected override void ChildReset()
    {
        slashing = false;
        GetComponent<Collider2D>().enabled = true;
        dig = false;
    }

    protected override IEnumerator X(Vector2 stick)
    {
        // A stick tilted more than halfway up selects the up slash; anything else slashes
        // sideways.
        if (stick.y > 0.5f)
        {
            return UpSlash();
        }
        return GroundSlash();
    }

    IEnumerator UpSlash()
    {
        sr.GetComponent<AnimSet>().SetAnimation("upslash", true);
        slashing = true;
        // 0.1 s windup before the hitbox appears.
        float t = 0.1f;

        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return 1;
        }

        GameObject slash = FTools.Create("Attacks/CrabSlash");
        slash.transform.position = transform.position + new Vector3(0f, 0.6f, 0f); // Offset it over the crab
        slash.GetComponent<Hit>().parent = fighter;
        slash.GetComponent<Hit>().direction = Vector2.up;

        FTools.PlaySound("slash0", 0.4f);
    }

    IEnumerator GroundSlash()
    {
        Vector3 offset = new Vector3(1f, 0f, 0f);
        // With flipX set the slash spawns 1 unit to +x; otherwise it spawns at -x. The hit
        // direction is then (±1, 0).
        if(!sr.flipX)
        {
            offset = -offset;
        }
        sr.GetComponent<AnimSet>().SetAnimation("groundslash", true);
        slashing = true;
        float t = 0.1f;

        while (t > 0f)
        {
            t -= Time.deltaTime;
            yield return 1;
        }

        GameObject slash = FTools.Create("Attacks/CrabSlash");
        slash.transform.position = transform.position + offset;
        slash.GetComponent<Hit>().parent = fighter;
        slash.GetComponent<Hit>().direction = offset.normalized;
        FTools.PlaySound("slash0", 0.4f);
    }

    // Checks if our cast on ground left or right is hitting something (or checkfor), searches under and on our radius left or right to see if it is.
    bool CheckGround(bool left, Collider2D checkfor, float checkforY)
    {
        // Worked numbers: casts 2 units straight down from a point 0.5 to the chosen side. A
        // contact counts if it is the same collider, or any stage surface within 0.05 of
        // checkforY.
        float range = underground_radius * 1f;
        if (left)
        {
            range = -range;
        }
        Vector2 from = transform.position + new Vector3(range, 0f, 0f);
        Vector2 to = from + Vector2.down * 2f;
        RaycastHit2D[] stages = Physics2D.LinecastAll(from, to, stagemask);
        for (int i = 0; i < stages.Length; i++)
        {
            // Check if the y is really close.
            Vector2 contact = stages[i].point;
            // Check for either the same collider with a close height, or close distance between the heihts
            if (stages[i].collider == checkfor || Mathf.Abs(contact.y - checkforY) <= underground_forgiveness)
            {
                return true;
            }
        }
        return false;
    }

    protected override IEnumerator B(Vector2 stick)
    {
        // Only on the ground.
        if (!fighter.Grounded())
        {
            // In the air B does nothing, and the dig flag is never set.
            yield break;
        }
        
        dig = true;
        rig.velocity = Vector2.zero;
        sr.GetComponent<AnimSet>().SetAnimation("dig", false);
        // Starts near zero so the first dig sound plays almost at once, then every 0.08 s.
        float sfxt = 0.01f; // dig 

        // Quick dig animation before actually digging.
        FTools.Create("Effects/Dig").transform.position = fighter.Ass(); 
        float t = 0.3f;

        yield return 1;
        // The ground checks run only every 0.1 s, plus once more on the frame t runs out, so the
        // final frame is always validated.
        float refreshtimer = 0.1f; // Dunno, just wanted to cut back on reloading animations.
        while (t > 0f)
        {
            sfxt -= Time.deltaTime;
            if(sfxt < 0f)
            {
                FTools.PlaySound("charge1", 0.4f); //digs
                sfxt = 0.08f;
            }
            t -= Time.deltaTime;

            // If we're not holding B anymore, cancel the ability; we didn't dig far enough underground.
            if(!Controls.ButtonHold("B", player))
            {
                dig = false;
                yield break;
            }

            refreshtimer -= Time.deltaTime;
            // Refresh tiemr or when time is over.
            if(refreshtimer <= 0f || t <= 0f)
            {
                Collider2D gr = fighter.GetCurrentGround();
                refreshtimer = 0.1f;
                // Any failed check restarts the 0.3 s windup. The crab only goes under after 0.3 s
                // with matching ground on both sides.
                if (gr == null || !fighter.Grounded())
                {
                    // Fall back down, not enough ground below
                    anim.SetAnimation("dig", true);
                    t = 0.3f;
                }
                // Check left side and right side of our character, is there undergorund for them?
                else if (!CheckGround(true, gr, fighter.Ass().y) || !CheckGround(false, gr, fighter.Ass().y))
                {
                    // There is no ground, fall back down.
                    anim.SetAnimation("dig", true);
                    t = 0.3f;
                }
            }
            yield return 1;
        }

        // We stop being hit by the floor and can move left or right along the stage collider, such as digging into a crevice, a hole dug underground, or such.
        GetComponent<Collider2D>().enabled = false;

        // Stays under for 3 to 4.5 s unless B is released or ground contact is lost.
        float timer = 3f + Random.Range(0f, 1.5f);
        Collider2D ground = fighter.GetCurrentGround(); // Get the ground we're under.

        float bubbleT = 0f;

        // While we're holding B (underground)
        while (Controls.ButtonHold("B", player))
        {
        	// The ground we were under is not around under us, cancel it.
            if (!fighter.TouchingGround())
            {
                break;
            }


            // Blow bubbles while underground
            if (Controls.ButtonAtAll("Y", player))
            {
                // bubbleT starts at 0, so the first bubble comes on the first frame Y is held.
                // Adding 0.12 instead of assigning it keeps the spacing even.
                bubbleT -= Time.deltaTime;
                if (bubbleT <= 0f)
                {
                    DoBubble(Vector2.up);
                    bubbleT += 0.12f;
                }
            }

            // Move left or right underground
            stick = Controls.LStick(player);
            // Moves at 10 units/s times the stick tilt, but only while ground continues on that
            // side; otherwise the crab stops.
            if (stick.x < 0f && CheckGround(true, ground, fighter.Ass().y))
            {
                // We're pressing left and there's ground on the left side
                rig.velocity = new Vector2(stick.x * 10f, 0f);
            }
            else if (stick.x > 0f && CheckGround(false, ground, fighter.Ass().y))
            {
                // We're pressing right and there's ground on the right side
                rig.velocity = new Vector2(stick.x * 10f, 0f);
            }
            else
            {
                rig.velocity = Vector2.zero;
            }


            timer -= Time.deltaTime;
            yield return 1;

            // Checked after the yield, so the last underground frame still runs before bursting
            // out.
            if (timer <= 0f) // Time's up, burst out
            {
                break;
            }
        }


        dig = false;
        // The collider must be back on before the upward launch of 30 and the 0.2 lift.
        GetComponent<Collider2D>().enabled = true;
        rig.velocity = Vector2.up * 30f;
        rig.position += new Vector2(0f, 0.2f);
        Hit h = Hit.CreateHitbox(fighter, transform.position, 10f);
        h.transform.rotation = transform.rotation;
        h.transform.localScale = Vector3.one * 1.1f;
        h.direction = rig.velocity;
        h.stayTime = 0.15f;
        // Parented to the crab, so the 0.15 s burst hitbox follows the launch. It deals 45% power
        // and 55% damage.
        h.transform.parent = transform;
        h.transform.localPosition = new Vector3(0f, 0f, 0f);
        h.power *= 0.45f;
        h.damage *= 0.55f;

        FTools.PlaySound("charge0", 0.4f); // Bubble
        FTools.PlaySound("charge1", 0.4f); // Dig
        FTools.Create("Effects/DigBurst").transform.position = fighter.Ass();
        yield break;
    }

  	protected void DoBubble(Vector2 stick, bool big = false)
    {
        // Crab's Bubble
        CrabBubble b;
        if(!big)
        {
            b = CrabBubble.GetBubble();
            
        }
        else
        {
            b = FTools.Create("Attacks/BigCrabBubble").GetComponent<CrabBubble>();
            // Big bubbles are never put back in the shared pool when they pop.
            b.dontAddToList = true;
        }
        
        Vector3 off = new Vector3(0f,0f,-0.25f);
        if(dig)
        {
        	// While digging, bubbles start 0.7 lower, below the surface the crab is under.
        	off += new Vector3(0f, -0.7f, 0f);
        }

        b.transform.position = transform.position + off;
        b.velocity = Random.insideUnitCircle * 2f;


        // A zero stick can't be normalized, so it defaults to up.
        if(stick.magnitude == 0f)
        {
            stick = Vector2.up;
        }
        stick = stick.normalized;
        float mag = stick.magnitude;
        // Worked numbers: stick (1,0) plus (0,0.65) gives (1,0.65). Renormalized, that is about
        // (0.838,0.545). Any nonzero stick ends up as a unit vector tilted upward.
        stick += new Vector2(0f, 0.65f);
        stick = stick.normalized * mag;
        // Small bubbles get a speed of 0.5 to 3.5, big ones 4 to 5.5, plus a random 0 to 10
        // straight up.
        float randomSpd = 0.5f + Random.Range(0f, 3f);
        if(big)
        {
            randomSpd = 4f + Random.Range(0f, 1.5f);
        }
        b.velocity += stick * randomSpd;
        b.velocity += Vector2.up * Random.Range(0f, 10f);
        b.GetComponent<Hit>().parent = fighter;
        b.GetComponent<Hit>().hurtParent = false;
    }

    protected override IEnumerator Y(Vector2 stick)
    {
    	// On the ground Y keeps normal movement for bubbling; in the air the balloon takes over
    	// movement.
    	if(fighter.Grounded())
    	{
    		Y_overrideMovement = false;
    		return Bubby(stick);
    	}
    	else
    	{
    		Y_overrideMovement = true;
    		return Bubbup(stick);
    	}
    }

    // Creates a balloon on the crab.
    protected IEnumerator Bubbup(Vector2 stick)
    {
        GameObject balloon = FTools.Create("Attacks/Balloon Bubble");
        // Starts at zero scale and grows toward 1.5 ± 0.1 through the lerp below.
        balloon.transform.localScale = Vector3.zero;
        balloon.GetComponent<Hit>().parent = fighter;
        balloon.transform.position = transform.position + new Vector3(0f, 0f, 0.2f);
        balloon.transform.parent = transform;
        destroyOnNoAbility.Add(balloon);

        destroyOnNoAbility.Add(balloon);

        // how big the balloon grows
        float full_t = 1.3f;
        float t = full_t;
        // sound frequency
        float ft = 0.2f;
        // how long it MUST hold for
        float min_t = 0.5f;
        rig.velocity = new Vector2(rig.velocity.x, 0f);
        // min_t is shorter than full_t, so the loop always lasts about 1.3 s.
        while (t > 0f || min_t > 0f)
        {
            min_t -= Time.deltaTime;
            balloon.transform.localScale = Vector3.Lerp(balloon.transform.localScale, Vector3.one * (1.5f + Mathf.Sin(Time.timeSinceLevelLoad * 4f) * 0.1f), Time.deltaTime * 12f);
            ft -= Time.deltaTime;
            fighter.direction = new Vector2(1f, Mathf.Sin(Time.timeSinceLevelLoad * 3f) * 0.5f);
            if (ft <= 0f)
            {
                ft += 0.2f;
            }
            t -= Time.deltaTime;
            yield return 1;
            // Applied after the yield: after vertical speed is zeroed, the balloon lifts at 10
            // units/s².
            rig.velocity += new Vector2(0f, 10f * Time.deltaTime);
            // Horizontal control is limited to 40% of the aerial dash.
            fighter.Control_MoveHorizontal(mStats.aerialDash * 0.4f, 20f, 0f);
        }
        float mag = (full_t - t) / full_t;
        mag = Mathf.Clamp(mag, 0f, 1f);

        // Create a Pop at around our location wherever we are.
       	t = 0.15f;
       	while(t > 0f)
       	{
       		// we're not really doing anything here
       		t-= Time.deltaTime;
       		yield return 1;
       	}
        Hit pop = FTools.Create("Hitboxes/Bubble Balloon Pop").GetComponent<Hit>();
        pop.parent = fighter;
        pop.hurtParent = false;
        pop.transform.position = balloon.transform.position;
        // Pop power scales from 50% to 100% with how far inflation got.
        pop.power *= 0.5f + mag * 0.5f;

        fighter.MakeHelpless();
    }
    protected IEnumerator Bubby(Vector2 stick)
    {
        // Starting at 0 fires the first bubble on the first frame.
        float t = 0f;
        bubbling = true;
        anim.SetAnimation("bubble", false);

        // Down must be held for 0.8 s per big bubble; releasing down resets the charge.
        float charge = 0.8f;
        float at = 0f;

        while (Controls.ButtonAtAll("Y", player))
        {
        	// We're in the air
        	if(!fighter.Grounded())
        	{
        		// so stop bubbling, Fall dead!
        		anim.SetAnimation("aerial", false);
        		// In the air the loop just waits while Y is held and resumes bubbling on landing.
        		yield return 1;
        		continue;
        	}



        	string animName = "bubble";
        	// Pressing down on the stick, 
        	if(Controls.LStick(player).y < -0.85f)
        	{
        		// at is set to 0.1 after a big bubble, so the bubble animation shows briefly
        		// before the charge animation returns.
        		if(at <= 0f)
        		{
        			animName = "charge";
        		}
        		at -= Time.deltaTime;
        		charge -= Time.deltaTime;
        		if(charge <= 0f)
        		{
        			// Down-pressing Bubble, Big Bubble
        			DoBubble(Vector2.up, true);
        			at = 0.1f;
        			charge = 0.8f;
        		}
        	}
        	else
        	{
	            
	            t -= Time.deltaTime;
	            if (t <= 0f)
	            {
	            	// Pressing a direction.
	                stick = Controls.LStick(player);
	                DoBubble(Vector2.up);
	                t += 0.12f;
	            }
	            // We're not pressing down.
	            charge = 0.8f;
        	}

        	anim.SetAnimation(animName, false);
            yield return 1;
        }
        bubbling = false;
        Yt = 0.08f;
    }

    #region Cancels
    protected override void CancelB()
    {
        // Dig turns the collider off, so a cancel must turn it back on.
        GetComponent<Collider2D>().enabled = true;
        dig = false;
    }
    protected override void CancelY()
    {
        bubbling = false;
    }
    #endregion
}
