/*
 * Lets the fighter step into a door (the single InterloperDoor.inst), vanish and come back out of
 * it at a random spot on the stage. ChildUpdate starts the sequence when the fighter stands near
 * the door and pushes up, then timed Invoke calls run Enter, KillDoor, ReturnFromRealm0 and
 * ReturnFromRealm1 in that order. The fields entering and in_other_realm carry the state between
 * these steps. While either is set, ChildUpdate disables the collider, zeroes velocity and removes
 * fighter control, and in_other_realm also fades the sprite out and stops physics simulation.
 */
using UnityEngine;

public class Interloper : MoveSet {

	bool in_other_realm;
	InterloperDoor entering;

	protected override void Init () {
		// Dash stat is cut to 85% of its base value, e.g. 10 becomes 8.5.
		mStats.dash *= 0.85f;
	}

	protected override void ChildUpdate () {
		// Crouch needs the fighter grounded with the stick pushed down past -0.85; otherwise
		// normal animation selection runs.
		if (fighter.Grounded() && Controls.LStick(player).y <= -0.85f){
			anim.SetAnimation("crouch", false);
		} else {
			StandardAnimationUpdate();
		}

		GetComponent<Collider2D>().enabled = !in_other_realm && entering == null;
		float targetAlpha = 1f;
		if (in_other_realm) {
			targetAlpha = 0f;
		}
		fighter.Sprite().GetComponent<FighterSprite>().alpha = FTools.FloatMoveToward(fighter.Sprite().GetComponent<FighterSprite>().alpha, targetAlpha, Time.deltaTime*100f);

		// Controls
		if (entering == null && !in_other_realm && InterloperDoor.inst != null && Vector2.Distance(fighter.Ass(), InterloperDoor.inst.transform.position) < 1f && Controls.LStick(player).y >= 0.8f) {
			// Entry requires being within 1 unit of the door, not already entering or away, and
			// the stick pushed up to 0.8 or more; Enter follows 0.5s later.
			InterloperDoor.inst.Anim().SetAnimation("open", false);
			entering = InterloperDoor.inst;
			Invoke("Enter", 0.5f);
		}

		if (entering != null) {
			rig.velocity *= 0;
			// The offset between transform and fighter.Ass() is kept, so the fighter's Ass point,
			// not its pivot, is pulled onto the door.
			transform.position = Vector2.Lerp(transform.position, entering.transform.position + (transform.position - (Vector3)fighter.Ass()), Time.deltaTime*16f);
		}
		if (in_other_realm) {
			rig.velocity *= 0;
			// Simulation is toggled only when it differs, and is turned back on as soon as
			// in_other_realm clears.
			if (rig.simulated) {
				rig.simulated = false;
			}
		} else {
			if (!rig.simulated) {
				rig.simulated = true;
			}
		}

		remove_fighter_control = entering != null || in_other_realm;
	}

	void Enter () {
		in_other_realm = true;
		entering.Anim().SetAnimation("close", false);
		entering = null;
		Invoke("KillDoor", 0.5f);
	}
	void KillDoor () {
		InterloperDoor.inst.GetComponent<SpriteRenderer>().enabled = false;
		Invoke("ReturnFromRealm0", 0.5f);
	}
	void ReturnFromRealm0 () {
		// replace door stuff
		InterloperDoor.inst.transform.position = FindValidDoorPosition();
		// A zero position means no stage surface was found, so the step retries every 0.1s.
		if (InterloperDoor.inst.transform.position == Vector3.zero) {
			Invoke("ReturnFromRealm0", 0.1f);
			return;
		}
		// Places the fighter so its Ass point sits on the new door position.
		transform.position = (Vector2)InterloperDoor.inst.transform.position + ((Vector2)transform.position - fighter.Ass());

		InterloperDoor.inst.GetComponent<SpriteRenderer>().enabled = true;
		InterloperDoor.inst.Anim().SetAnimation("open", false);
		Invoke("ReturnFromRealm1", 0.4f);
	}
	Vector3 FindValidDoorPosition () {
		LayerMask lm = LayerMask.GetMask("Stage");
		// Up to 10 tries: a line from a random x in [-20, 20] at height 15 straight down 30 units,
		// to y -15, against the Stage layer.
		for (int i = 0; i < 10; i++) {
			Vector2 orig = new Vector2(Random.Range(-20f, 20f), 15f);
			RaycastHit2D rh = Physics2D.Linecast(orig, orig + Vector2.down * 30f, lm);
			if (rh.collider != null) {
				Vector3 v = rh.point;
				v.z = 0.2f;
				return v;
			}
		}
		return Vector3.zero;
	}
	void ReturnFromRealm1 () {
		in_other_realm = false;
		InterloperDoor.inst.Anim().SetAnimation("close", false);
		Invoke("ReturnFromRealm2", 0.4f);
	}
	void ReturnFromRealm2 () {

	}
}
