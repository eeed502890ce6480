/*
 * A damage hitbox gathers CanHit targets through trigger callbacks and optional velocity raycasts,
 * queues them in tohit, and applies them in FixedUpdate, which skips any target already recorded
 * in hit. Update counts timer down from stayTime; when it reaches zero destroyed is set and
 * onDestroy fires, and FixedUpdate then destroys the object when destroyOnHit is set. On enable,
 * each hitbox restarts its timer, prunes stale entries from the static allHits list and adds
 * itself. The static CreateHitbox methods instantiate a prefab and set parent, position and
 * damage.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;

public class Hit : MonoBehaviour {
	public float damage = 10;
	public float power = 50;
	public float radialPortion = 0.1f;
	public Vector2 direction;
	public Fighter parent;
	public bool hurtParent = false;
	public float stayTime = 0.1f;
	public bool destroyOnHit = true;
	public bool destroyObject = true;
	public bool setInactiveOnHit = false;
	public bool disableOnHit = false;
	public bool destroyed = false;
	public GameObject createOnHit;
	public bool canBeDeflected = true;

	public bool hitsObjects = false;
	public bool canHitMultipleTimes = false;
	public float hurtVelocity = 0f;
	public bool bullet_check_via_raycasts = false;

	public float basePowerMult = 0.1f;
	public float scaling = 1;
	private List<CanHit> hit = new List<CanHit>();
	private List<CanHit> tohit = new List<CanHit>();
	public UnityEvent onHit;
	public UnityEvent onDestroy;
	[HideInInspector]
	public Collider2D justHit;

	/// <summary>
	/// Stores the given list itself, so hitboxes given the same list share one record of who was
	/// struck.
	/// </summary>
	public void SetHitList (List<CanHit> _hit) {
		hit = _hit;
	}

	public List<CanHit> HitsMade () {
		return hit;
	}

	private static List<Hit> allHits = new List<Hit>();
	private static float DAMAGE_OVERWHELM = 5f;
	private static float POWER_OVERWHELM = 4f;


	private Collider2D col;
	private Rigidbody2D rig;
	void Awake () {
		rig = GetComponent<Rigidbody2D>();
		col = GetComponent<Collider2D>();
	}
	void Start () {
		timer = stayTime;
	}
	public void ResetTimer () {
		timer = stayTime;
	}
	public void EndTimer () {
		timer = -1;
	}
	/// <summary>
	/// A new list detaches this hitbox from a list shared through SetHitList; Clear would empty it
	/// for every sharer.
	/// </summary>
	public void ResetHits (bool newlist = false) {
		if (newlist) {
			hit = new List<CanHit>();
			return;
		}
		hit.Clear();
	}
	/// <summary>
	/// If this hitbox overlaps its owner's own hitbox, damage and power are halved and the owner is
	/// pushed away from the shielder at 20 units on a weak shield, or struck by this hit otherwise.
	/// Otherwise a hitbox with a rigidbody is halved and sent back along its reversed velocity, and
	/// may then hurt its owner if canBeDeflected. Example: damage 10, power 50 becomes 5 and 25.
	/// </summary>
	public void ShieldDeflect (bool weak, Fighter shielder) {
		if (parent != null && parent != shielder) {
			if (col.bounds.Intersects(parent.Hitbox().bounds)) {
				damage *= 0.5f;
				power *= 0.5f;
				direction = ((Vector2)parent.transform.position - (Vector2)shielder.transform.position).normalized;
				if (weak) {
					parent.Rig().velocity += direction.normalized * 20f;
				} else {
					parent.Hit(this);
					FTools.PlaySound("metalhit");
					FTools.PlaySound("deflect");
				}
				return;
			}
			if (rig != null) {
				damage *= 0.5f;
				power *= 0.5f;
				rig.velocity = -rig.velocity;
				if (canBeDeflected) {
					hurtParent = true;
				}
			}
		}
	}

	private void FixedUpdate () {
		if (destroyed && destroyOnHit) {
			Destroy(gameObject);
			return;
		}

		if (bullet_check_via_raycasts) {
			if (rig != null) {
				if (rig.velocity.magnitude > 0) {
					// The ray covers the distance travelled in one physics step, e.g. speed 50
					// with fixedDeltaTime 0.02 gives 1 unit, catching colliders passed between
					// steps.
					RaycastHit2D[] results = Physics2D.RaycastAll(transform.position, rig.velocity.normalized, rig.velocity.magnitude * Time.fixedDeltaTime);
					for (int i = 0; i < results.Length; i++) {
						if (results[i].collider != col) {
							Trigger(results[i].collider);
						}
					}
				}
			}
		}

		// RemoveAt followed by i-- keeps the index on the next entry after a removal.
		for (int i = 0; i < tohit.Count; i++) {
			if (hit.Contains(tohit[i])) {
				tohit.RemoveAt(i);
				i--;
				continue;
			}
			tohit[i].Hit(this);
			if (onHit != null) {
				onHit.Invoke();
			}
			hit.Add(tohit[i]);
			if (createOnHit != null) {
				Instantiate(createOnHit, transform.position, Quaternion.identity);
			}
			if (destroyOnHit) {
				destroyed = true;
			}
			if (setInactiveOnHit) {
				gameObject.SetActive(false);
			}
			if (disableOnHit) {
				enabled = false;
			}
			tohit.RemoveAt(i);
			i--;
		}
	}

	void OnEnable () {
		tohit.Clear();
		ResetTimer();
		// Entries that are null, inactive or destroyed are dropped from the shared list before
		// overlap checks.
		if (timer > 0) {
			for (int i = 0; i < allHits.Count; i++) {
				if (allHits[i] == null || !allHits[i].isActiveAndEnabled || allHits[i].destroyed) {
					allHits.RemoveAt(i);
					i--;
					continue;
				}
				if (allHits[i].col.bounds.Intersects(col.bounds)) {
					IntersectHit(this, allHits[i]);
				}
			}
		}
		allHits.Add(this);
	}

	private static void IntersectHit (Hit a, Hit b) {
	}
	float timer = 0;
	void Update () {
		timer -= Time.deltaTime;
		if (timer <= 0 && !destroyed) {
			destroyed = true;
			if (onDestroy != null) {
				onDestroy.Invoke();
			}
		}
	}
	void OnTriggerEnter2D (Collider2D other) {
		Trigger(other);
	}
	void OnTriggerStay2D (Collider2D col) {
		Trigger(col);
	}
	/// <summary>
	/// Ownership, speed and root checks run first, so touching the owner calls FriendlyTouch, a
	/// rigidbody slower than hurtVelocity does nothing and colliders under the same root are
	/// ignored.
	/// </summary>
	private void Trigger (Collider2D col) {
		if (destroyed) {
			return;
		}
		if (parent != null && col.gameObject.GetComponent<Fighter>() == parent && !hurtParent) {
			col.gameObject.GetComponent<MoveSet>().FriendlyTouch(this);
			return;
		}
		if (GetComponent<Rigidbody2D>() != null) {
			if (GetComponent<Rigidbody2D>().velocity.magnitude < hurtVelocity) {
				return;
			}
		}
		if (col.transform.root == transform.root) {
			return;
		}
		CanHit ch = col.GetComponent<CanHit>();
		if (ch == null && !hitsObjects) {
			return;
		}
		if (ch == null && hitsObjects && col.gameObject.layer == LayerMask.NameToLayer("Stage") || col.gameObject.layer == LayerMask.NameToLayer("PassableStage")) {
			// Stage contact ends the hitbox the same way a target hit does, without any CanHit
			// being struck.
			if (createOnHit != null) {
				Instantiate(createOnHit, transform.position, Quaternion.identity);
			}
			if (destroyOnHit) {
				destroyed = true;
			}
			if (setInactiveOnHit) {
				gameObject.SetActive(false);
			}
			if (disableOnHit) {
				enabled = false;
			}
			return;
		}
		if (ch != null) {
			if (ch != parent || hurtParent) {
				if (hit.Contains(ch) && !canHitMultipleTimes) {
					return;
				}
				if (tohit.Contains(ch)) {
					return;
				}
				tohit.Add(ch); // trigger calls can come more than once between frames, we have to add so they will not be triggered twice
				this.justHit = col;
			}
		}
		if (ch != null && ch == parent && !hurtParent) {
			((Fighter)ch).GetComponent<MoveSet>().FriendlyTouch(this);
		}
	}

	private static GameObject hitPrefab;
	public static Hit CreateHitbox (Fighter f, Vector2 position, float dmg) {
		// The default prefab is loaded from Resources once and cached in the static field.
		if (hitPrefab == null) {
			hitPrefab = Resources.Load<GameObject>("Hitboxes/Hit");
		}
		return CreateHitbox(hitPrefab, f, position, dmg);
	}
	public static Hit CreateHitbox (GameObject prefab, Fighter f, Vector2 position, float dmg) {
		// The prefab must carry a Hit component; damage overrides the prefab's value.
		Hit h = Instantiate(prefab).GetComponent<Hit>();
		h.parent = f;
		h.transform.position = position;
		h.damage = dmg;
		return h;
	}
}
