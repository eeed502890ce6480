/*
 * Builds up hearts (Throb_Heart objects) and uses them as this moveset's attacks. Holding B on the
 * ground spawns a heart every 0.15 s, up to 50, reusing pooled hearts; B in the air becomes a fast
 * fall that points the hearts' hits along the fall. X charges briefly and flings every heart
 * toward a point in the aim direction, and Y shoots hearts out one at a time, detaching each. The
 * hearts list is read by the AU_Throb AI, and ChildUpdate drops hearts this moveset no longer owns
 * each frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Throb : MoveSet {
	[HideInInspector]
	public List<Throb_Heart> hearts = new List<Throb_Heart>();
	/// <summary>
	/// One hit list shared by every heart's Hit during an attack; X and the aerial B clear it and
	/// hand the same list to each heart.
	/// </summary>
	List<CanHit> hits = new List<CanHit> ();
	Throb_Pulse pulse;
	[HideInInspector]
	public bool meteor;
	/// <summary>
	/// Slows dash, lowers jump and cuts fall speeds to 60%; the pulse component is read from the
	/// fighter's sprite for ChildUpdate.
	/// </summary>
	protected override void Init () {
		B_overrideMovement = true;
		Y_overrideMovement = true;
		X_overrideMovement = true;
		B_cooldown = 0.15f;
		Y_cooldown = 0.15f;
		X_cooldown = 0.15f;
		mStats.dash *= 0.7f;
		mStats.jump *= 0.8f;
		mStats.jumpHold *= 1f;
		mStats.maxFallSpeed *= 0.6f;
		mStats.fastFallSpeed *= 0.6f;
		pulse = fighter.Sprite ().GetComponent<Throb_Pulse> ();
	}

	public override void InformAI () {
		fighter.ai.Add (new AU_Throb (this));
	}

	protected override void ChildUpdate () {
		if (meteor) {
			pulse.spd = 5f;
		} else {
			pulse.spd = 1f;
		}
		// Removing at a and stepping a back keeps the index on the element that slid into the gap,
		// so consecutive stale hearts are all removed.
		for (int a = 0; a < hearts.Count; a++) {
			if (hearts [a].parent != this) {
				hearts.RemoveAt (a);
				a--;
			}
		}
	}

	/// <summary>
	/// Charge grows at 3 per second, reaching 1 after about 0.33 s, at which point the throw
	/// happens even if X is still held; the charge sound plays once after 0.05 s.
	/// </summary>
	protected override IEnumerator X (Vector2 stick) {
		float charge = 0f;
		float sound_t = 0.05f;
		bool sound_played = false;
		while (Controls.ButtonAtAll ("X", fighter.player)) {
			if (sound_t <= 0f && !sound_played) {
				sound_played = true;
				FTools.PlaySound ("throb_charge", 0.7f).pitch = Random.Range (0.8f, 1.2f);
			}
			sound_t -= Time.deltaTime;
			for (int a = 0; a < hearts.Count; a++) {
				hearts [a].charging = true;
			}
			yield return 1;
			charge += Time.deltaTime * 3f;
			if (charge >= 1f) {
				charge = 1f;
				break;
			}
			rig.velocity = Vector2.MoveTowards (rig.velocity, Vector2.zero, Time.deltaTime * 20f);
		}
		FTools.PlaySound ("throb_hit", 0.4f).pitch = Random.Range (0.8f, 1.2f);

		for (int a = 0; a < hearts.Count; a++) {
			hearts [a].charging = false;
		}
		hits.Clear ();
		for (int a = 0; a < hearts.Count; a++) {
			// Each heart aims at the point 10 units from the fighter along the stick, or along
			// facing when the stick is idle, so hearts on different sides converge on it.
			Vector2 dir = stick.normalized;
			if (stick.magnitude == 0f) {
				if (!sr.flipX) {
					dir = Vector2.left;
				} else {
					dir = Vector2.right;
				}
			}
			dir = (Vector2)transform.position + dir * 10f - (Vector2)hearts[a].transform.position;
			dir = dir.normalized;
			hearts [a].Hit().SetHitList (hits);
			hearts[a].Hit ().direction = dir;
			// Speed is spread by list position: plus = a / n * sqrt(n). With 4 hearts plus is 0,
			// 0.5, 1 and 1.5, so the first heart stays put and later ones fly faster.
			float plus = (float)a / (float)hearts.Count;
			plus *= Mathf.Sqrt(hearts.Count);
			// At full charge and plus 1 the speed is 30 * 1.1 = 33, giving power 5 + sqrt(33) *
			// 0.5 + 5, about 12.9, and damage about 9.9.
			Vector2 mag = 30f * dir *(0.15f + charge * 0.95f) * plus;
			hearts [a].Rig ().velocity = mag;
			hearts[a].Hit().power = 5f + Mathf.Sqrt(mag.magnitude) * 0.5f + 5f * charge;
			hearts[a].Hit().damage = 3f + Mathf.Sqrt(mag.magnitude) * 0.5f + 4f * charge;
			hearts [a].damage_timer = 0.15f;
		}

		// Keeps the coroutine running about 0.1 s plus one frame after the throw.
		float t = 0.1f;
		while (t > 0f) {
			t -= Time.deltaTime;
			yield return 1;
		}
		yield return 1;
	}

	/// <summary>
	/// Two phases: if airborne, fall as a meteor until landing; then, on the ground, hold B to grow
	/// hearts.
	/// </summary>
	protected override IEnumerator B (Vector2 stick) {
		if (!fighter.Grounded ()) {
			rig.gravityScale = 3f;
			hits.Clear ();
			for (int a = 0; a < hearts.Count; a++) {
				hearts [a].Hit ().SetHitList (hits);
				// Meteor hits scale with the square root of the heart count: 9 hearts give power
				// 11 and damage 4.5.
				hearts [a].Hit ().power = 5f + Mathf.Sqrt (hearts.Count) * 2f;
				hearts [a].Hit ().damage = 3f + Mathf.Sqrt (hearts.Count) * 0.5f;
			}
			if (stick.magnitude > 0.1f) {

				// A stick input above 0.1 launches the fall along it at 20 times its vector.
				rig.velocity = stick * 20f;
			}
			while (!fighter.Grounded ()) {
				rig.gravityScale = 3f;
				fighter.Control_MoveHorizontal (5f, 30f, 0f);
				meteor = true;
				for (int a = 0; a < hearts.Count; a++) {
					// Heart damage windows are refreshed only while falling faster than 2 units
					// per second, and their hit direction follows the fall.
					if (rig.velocity.y < -2f) {
						hearts [a].damage_timer = 0.2f;
					}
					hearts [a].Hit ().direction = rig.velocity.normalized;
				}
				yield return 1;
				if (fighter.Grounded () || fighter.TouchingGround ()) {
					// Landing shake grows from 0.06 by 0.018 per heart, so 10 hearts give 0.24,
					// capped at 1; the hearts then scatter at random.
					MainCameraPivot.shake = Mathf.Min (0.06f + hearts.Count * 0.018f, 1f);
					for (int a = 0; a < hearts.Count; a++) {
						hearts [a].Rig ().velocity += Random.insideUnitCircle * 20f;
					}
					meteor = false;
					break;
				}
			}
			meteor = false;
		}
		// The grounded phase needs TouchingGround, so landing from the meteor leads straight into
		// heart growth if B is still held.
		if (fighter.TouchingGround ()) {
			yield return 1;
			// The first heart appears after 0.15 s of holding, then one every 0.15 s while the
			// fighter is held in place.
			float heart_t = 0.15f;
			rig.velocity *= 0f;
			while (Controls.ButtonAtAll ("B", fighter.player)) {
				rig.velocity *= 0f;
				yield return 1;
				heart_t -= Time.deltaTime;
				if (heart_t <= 0f) {
					heart_t += 0.15f;
					FTools.PlaySound ("throb_growl", 0.6f).pitch = Random.Range (0.8f, 1.2f);
					CreateHeart ();
				}
			}
		}
	}

	/// <summary>
	/// Fires hearts from the front of the list one per step while Y stays held; each is detached
	/// (parent null) and thrown opposite the aim at 70 times the stick, and an airborne fighter is
	/// pushed along the stick at 15 times it.
	/// </summary>
	protected override IEnumerator Y (Vector2 stick) {
		while (hearts.Count > 0) {
			Throb_Heart h = hearts [0];
			h.Hit().ResetHits ();
			hearts.RemoveAt (0);
			h.damage_timer = 0.6f;
			h.parent = null;
			h.charging = false;
			// The aim eases toward the current left stick at 20 per second, so turning the stick
			// mid-volley bends later shots gradually.
			Vector2 dir = Controls.LStick (fighter.player);
			if (dir.magnitude > 0f) {
				stick = Vector2.MoveTowards (stick, dir, Time.deltaTime * 20f);
			}
			h.transform.position = transform.position + (Vector3)Random.insideUnitCircle * 0.5f;
			h.Rig ().velocity = -stick * 70f;
			if (!fighter.Grounded ()) {
				rig.velocity = stick * 15f;
			}
			h.Hit ().direction = -stick.normalized;
			h.Hit ().power = 5f;
			h.Hit ().damage = 5f;

			float t = 0.15f;
			// Each shot waits up to 0.15 s; if Y is released sooner, t is still positive and the
			// volley stops, leaving the rest of the hearts owned.
			while (Controls.ButtonAtAll("Y", fighter.player) && t > 0f) {
				yield return 1;
				t -= Time.deltaTime;
				rig.velocity = Vector2.MoveTowards (rig.velocity, Vector2.zero, Time.deltaTime * 5f);
			}
			if (t > 0) {
				break;
			}
			// Gravity is lowered between shots and reset to 1 once the volley ends either way.
			rig.gravityScale = 0.5f;
			yield return 1;
		}
		rig.gravityScale = 1f;
	}

	/// <summary>
	/// Spawns one heart at the fighter, capped at 50 owned hearts. Pooled hearts in
	/// Throb_Heart.available are reused first, after null entries at its head are discarded;
	/// otherwise a ThrobHeart prefab is created.
	/// </summary>
	void CreateHeart () {
		if (hearts == null) {
			hearts = new List<Throb_Heart> ();
		}
		if (hearts.Count >= 50) {
			return;
		}
		Throb_Heart h = null;
		if (Throb_Heart.available != null) {
			if (Throb_Heart.available.Count > 0) {
				while (Throb_Heart.available.Count > 0 && Throb_Heart.available [0] == null) {
					Throb_Heart.available.RemoveAt (-0);
				}
			}
		}
		if (Throb_Heart.available != null && Throb_Heart.available.Count > 0) {
			h = Throb_Heart.available [0];
			Throb_Heart.available.RemoveAt (0);
		} else {
			h = FTools.Create ("ThrobHeart").GetComponent<Throb_Heart> ();
		}
		h.Hit().EndTimer();
		h.parent = this;
		h.Init ();
		h.transform.position = transform.position;
		h.gameObject.SetActive (true);
		h.Hit().parent = fighter;
		// Pops upward at 4 units per second with a random spread of up to 2.
		h.Rig ().velocity = Vector2.up * 4f + Random.insideUnitCircle * 2f;
		// Each new heart adds 1 to the fighter's own damage.
		fighter.damage += 1;
	}

	/// <summary>
	/// AI policy for this moveset, checked in priority order: grow hearts on the ground while few
	/// are owned or the target is far, meteor down onto a target below, then close-range X or A
	/// attacks.
	/// </summary>
	public class AU_Throb : AI_AbilityUnderstanding {
		Throb throb;
		public AU_Throb (Throb _throb) {
			button = "B";
			throb = _throb;
		}

		protected override List<AI_ControlsDesire> _Output (Fighter me, Fighter target) {
			Vector2 mag = target.transform.position - me.transform.position;
			List<AI_ControlsDesire> output = new List<AI_ControlsDesire> ();
			bool touching = me.TouchingGround();
			// Tiers: under 10 hearts it grows at any range, under 25 only when the target is more
			// than 5 units away, under 50 only beyond 10.
			if (throb.hearts.Count < 10 & touching) {
				// When B is held with no ability running the output lets go of B (0); otherwise it
				// presses or keeps holding it (1).
				if (Controls.ButtonHold ("B", me.player) && me.GetCurrentAbility () == null) {
					output.Add (new AI_ControlsDesire (button, 0f));
				} else {
					output.Add (new AI_ControlsDesire (button, 1f));
				}
			} else if (throb.hearts.Count < 25 && mag.magnitude > 5f && touching) {
				if (Controls.ButtonHold ("B", me.player) && me.GetCurrentAbility () == null) {
					output.Add (new AI_ControlsDesire (button, 0f));
				} else {
					output.Add (new AI_ControlsDesire (button, 1f));
				}
			} else if (throb.hearts.Count < 50 && mag.magnitude > 10f && touching) {
				if (Controls.ButtonHold ("B", me.player) && me.GetCurrentAbility () == null) {
					output.Add (new AI_ControlsDesire (button, 0f));
				} else {
					output.Add (new AI_ControlsDesire (button, 1f));
				}
			} else if (!me.Grounded() && me.CheckGround(true) && Mathf.Abs(mag.x) < Mathf.Abs(mag.y) && mag.y < 0f) {
				output.Add (new AI_ControlsDesire (button, 1f));
				output.Add (new AI_ControlsDesire ("L_X", mag.x));
				output.Add (new AI_ControlsDesire ("L_Y", mag.y));
			} else if (mag.magnitude < 4f && Random.Range (0, 2) == 0) {
				if (Mathf.Sin (Time.timeSinceLevelLoad) * 0.4f > -0.9f) {
					output.Add (new AI_ControlsDesire ("X", 1f));
					output.Add (new AI_ControlsDesire ("L_X", mag.x));
					output.Add (new AI_ControlsDesire ("L_Y", mag.y));
				}
			} else if (mag.magnitude < 8f && me.Grounded()) {
				output.Add (new AI_ControlsDesire ("A", 1f));
				output.Add (new AI_ControlsDesire ("L_X", mag.x));
			} else if (!me.Grounded()) {
				output.Add (new AI_ControlsDesire ("A", 1f));
			}
			return output;
		}
	}
}
