/*
 * Defines a fighter moveset built around directional sword slashes. Init tunes the inherited flags
 * and stats. The X, B and Y coroutines each spawn attack prefabs parented to the fighter, register
 * them in destroyOnNoAbility, and steer the body's velocity and gravity while they run. All three
 * set the shared slashing flag, which ChildUpdate reads every frame to keep the slash animation
 * playing, and CancelMove clears it when a move is cut short. InformAI registers matching ability
 * descriptions with the fighter's AI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Lettuce : MoveSet
{
	#region Moveset Specific Variables
	/// <summary>
	/// Fixed at false, so a queued follow-up in X is cleared after each extra slash and every
	/// further slash needs its own X press.
	/// </summary>
	static readonly bool LETTUCE_KING = false;
	AudioClip slashSound;

	GameObject jetGo;
	GameObject jetCharge;
	#endregion

	

	/// <summary>
	/// True while any move's slash is in progress; ChildUpdate lets it override the walk, idle and
	/// aerial animations.
	/// </summary>
	bool slashing = false;
    protected override void Init()
    {
		Y_overrideMovement = true;

		jetGo = Resources.Load<GameObject>("Effects/JetEngineGo");
		jetCharge = Resources.Load<GameObject>("Effects/JetEngineCharge");

		slashSound = FTools.GetClip("slash0");

		X_cancelable = true;
		Y_canCancel = true;

		X_overrideMovement = true;
		X_cooldown = 0.2f;

		B_overrideMovement = true;

		// Dash and jump strength are scaled in place to 80% of whatever values mStats already
		// holds.
		mStats.aerialDash *= 0.8f;
		mStats.jump *= 0.8f;
	}

    public override void InformAI()
    {
		print("Adding AI ability understandings.");
		fighter.ai.Add(new AI_AU_Generic_StickFreedom("X", 2, true));
		fighter.ai.Add(new AI_AU_DirectedAttack("Y", Vector2.up, 10, 3, true, new Vector2(0, 0)));
	}

    protected override void ChildUpdate()
    {
		// The slash animation wins over every other state; otherwise ground state and horizontal
		// stick pick walk or idle, and being airborne always shows aerial.
		if (slashing)
		{
			anim.SetAnimation("slash");
		}
		else if (fighter.Grounded())
		{
			if (Controls.LStick(player).x != 0)
			{
				anim.SetAnimation("walk");
			}
			else
			{
				anim.SetAnimation("idle");
			}
		}
		else
		{
			anim.SetAnimation("aerial");
		}
	}

	/// <summary>
	/// _type 1 picks the alternate slash prefab and any other value falls back to the basic one.
	/// The prefab is placed one unit out along the stick and rotated so its right axis points
	/// against the stick. The fighter is pushed along the stick at speed 15: a (0.6, 0.8) stick
	/// gives (9, 12), which becomes (9, 0) on the ground and (6.3, 8.4) in the air.
	/// </summary>
	GameObject Slash(int _type, Vector2 stick)
	{
		//Slash
		FTools.PlaySound(slashSound, 0.4f);
		GameObject g;
		switch (_type)
		{
			case 0:
				g = FTools.Create("Attacks/Slash");
				break;
			case 1:
				g = FTools.Create("Attacks/Slash 1");
				break;
			default:
				g = FTools.Create("Attacks/Slash");
				break;
		}
		g.GetComponentInChildren<Hit>().parent = fighter;
		g.transform.parent = transform;
		g.GetComponentInChildren<Hit>().direction = stick;
		destroyOnNoAbility.Add(g);
		g.transform.position = transform.position + (Vector3)stick.normalized * 1f;
		g.transform.right = -stick;

		Vector2 vel = stick.normalized * 15;
		if (fighter.Grounded())
		{
			vel.y = 0;
		}
		else
		{
			vel *= 0.7f;
		}

		rig.velocity = vel;
		return g;
	}

    protected override IEnumerator X(Vector2 stick)
    {
		// With no stick input the slash faces the sprite: flipX set means right, otherwise left.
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
		slashing = true;
		Slash(0, stick);

		// Index of the next slash; the first already used type 0, so at most two follow-ups (types
		// 1 and 2) fire, and type 2 uses the basic prefab.
		int sn = 1;

		float t = 0.2f;
		float queueT = 0.12f;
		bool queued = false;
		while (t > 0)
		{
			if (Controls.LStick(player) != Vector2.zero)
			{
				Vector2 oldadd = stick.normalized;
				stick = Vector2.MoveTowards(stick, Controls.LStick(player), Time.deltaTime * 8);
				// MoveTowards can shorten the vector, so half the shortfall from length 1 is added
				// back along the previous direction and half along the new one; a length of 0.8
				// gives mag 0.2, adding 0.1 along each.
				float mag = 1 - stick.magnitude;
				if (mag > 1)
				{
					stick = stick.normalized;
				}
				else
				{
					stick += oldadd * mag / 2f;
					stick += stick.normalized * mag / 2f;
				}
			}
											
			// Gravity is held at zero on every frame of the slash so the fighter hangs in place.
			ResetGravityScale();
			rig.gravityScale = 0;
			yield return 1;

			if (Controls.ButtonDown("X", player))
			{
				queued = true;
			}
			t -= Time.deltaTime;
			// Velocity decays at 200 units per second, so the launch speed of 15 from Slash is
			// gone in under a tenth of a second.
			rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 200);

			queueT -= Time.deltaTime;
			// A queued press fires the next slash only once 0.12 s have passed since the last one,
			// and firing resets the 0.2 s window, so the combo lasts as long as presses keep
			// arriving.
			if (queued && queueT <= 0 && sn < 3)
			{
				Slash(sn, stick);
				t = 0.2f;
				queueT = 0.12f;

				sn++;

				if (!LETTUCE_KING)
				{
					queued = false;
				}
			}
		}

		// Only an airborne finish sets Xt to 0.4; in both cases the body then stops dead.
		if (!fighter.Grounded())
		{
			Xt = 0.4f;
		}
		rig.velocity *= 0;
		slashing = false;
	}


	public override void CancelMove()
    {
		slashing = false;
	}

    /// <summary>
    /// The charge lasts 0.5 s, and held drops only on frames where B is down. Since t and held
    /// start equal and fall by the same steps, held reaches zero only if B was held for the whole
    /// charge, which selects the stronger BigSlash 1 prefab.
    /// </summary>
    protected override IEnumerator B(Vector2 stick)
    {
		FTools.PlaySound("warning0", 0.4f);
		GameObject lockon = FTools.Create("Effects/Lockon");
		lockon.transform.parent = transform;
		lockon.transform.localPosition = Vector3.zero;

		float t = 0.5f;
		float held = 0.5f;
		while (t > 0)
		{
			t -= Time.deltaTime;
			if (Controls.ButtonAtAll("B", player))
			{
				held -= Time.deltaTime;
			}

			if (Controls.LStick(player) != Vector2.zero)
			{
				stick = Controls.LStick(player);
				fighter.direction = stick;
			}
			// During the charge gravity is half of mStats.gravity, slowing the fall while aiming.
			rig.gravityScale = 0.5f * mStats.gravity;
			yield return 1;
		}

		// Same facing fallback as X, applied only after the charge so that a direction chosen
		// during it is kept.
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
		FTools.PlaySound("slash1", 0.4f);
		slashing = true;
		t = 0.3f;
		GameObject g;
		if (held <= 0)
		{
			g = FTools.Create("Attacks/BigSlash 1");
		}
		else
		{
			g = FTools.Create("Attacks/BigSlash");
		}
		g.GetComponentInChildren<Hit>().parent = fighter;
		g.transform.parent = transform;
		destroyOnNoAbility.Add(g);
		g.transform.position = transform.position + (Vector3)stick.normalized * 1f;
		g.transform.right = -stick;
		// For up to 0.3 s the slash is steered like X's slashes and kept one unit out from the
		// moving fighter, and fighter.direction follows it; the loop ends early once the Hit
		// component is gone or reports destroyed.
		while (t > 0)
		{
			if (Controls.LStick(player) != Vector2.zero)
			{
				Vector2 oldadd = stick.normalized;
				stick = Vector2.MoveTowards(stick, Controls.LStick(player), Time.deltaTime * 8);
				float mag = 1 - stick.magnitude;
				if (mag > 1)
				{
					stick = stick.normalized;
				}
				else
				{
					stick += oldadd * mag / 2f;
					stick += stick.normalized * mag / 2f;
				}
			}

			rig.gravityScale = 0;
			// Decay here is 50 per second, slower than X, so carried momentum fades over a longer
			// time.
			rig.velocity = Vector2.MoveTowards(rig.velocity, Vector2.zero, Time.deltaTime * 50);


			fighter.direction = stick;
			if (g != null)
			{
				if (g.GetComponentInChildren<Hit>() != null)
				{
					g.transform.position = transform.position + (Vector3)stick.normalized * 1f;
					g.transform.right = -stick;
					g.GetComponentInChildren<Hit>().direction = stick;
				}
			}

			if (g.GetComponentInChildren<Hit>() == null)
			{
				break;
			}
			else
			{
				if (g.GetComponentInChildren<Hit>().destroyed)
				{
					break;
				}
			}

			yield return 1;
			t -= Time.deltaTime;
		}
		slashing = false;
	}

    /// <summary>
    /// Launches upward at speed 35 and spins four SlashSpin hits of 0.12 s each, with gravity 0.6
    /// and horizontal air control; the fighter is made helpless afterwards.
    /// </summary>
    protected override IEnumerator Y(Vector2 stick)
    {
		int numSlashes = 4;
		slashing = true;
		rig.velocity = new Vector2(rig.velocity.x, 35);

		// angle starts at 90 degrees in radians (straight up) and is advanced by 200 per second as
		// a raw input to Cos and Sin. Because it is declared outside the loop, each spin continues
		// from where the previous one stopped.
		float angle = 90 * Mathf.Deg2Rad;
		for (int i = 0; i < numSlashes; i++)
		{
			FTools.PlaySound(slashSound, 0.4f);

			float t = 0.12f;
			stick = Vector2.up;
			GameObject g = FTools.Create("Attacks/SlashSpin");
			g.GetComponentInChildren<Hit>().parent = fighter;
			g.transform.parent = transform;
			destroyOnNoAbility.Add(g);
			while (t > 0)
			{
				t -= Time.deltaTime;
				if (g != null)
				{
					g.transform.position = transform.position + (Vector3)stick.normalized * 1f;
					g.transform.right = -stick;
					// The hit direction stays straight up wherever the blade is around the
					// fighter.
					g.GetComponentInChildren<Hit>().direction = Vector2.up;
				}
				stick = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
				angle += Time.deltaTime * 200;

				fighter.direction = stick;

				rig.gravityScale = 0.6f;
				fighter.Control_MoveHorizontal(fighter.GetMoveStats().aerialDash, 70, 0);
				
				

				yield return 1;
			}
		}
		
		slashing = false;
		fighter.MakeHelpless();
	}
}
