/*
 * Fires a short-lived laser beam. After skipping its first frame, it sweeps a circle cast along
 * its forward direction each frame for 0.35 seconds and spawns an explosion hitbox on each Fighter
 * it touches. Then it stops its particles and destroys itself once they have faded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OmenLaser : MonoBehaviour
{
    ParticleSystem ps;
    float threshold = 0.2f;
    float t = 0.35f;
    public float range = 20f;
    public float power = .5f;
    /// <summary>
    /// Fighters already struck by this beam. Zap checks this list so no Fighter gets a second
    /// hitbox from the same beam.
    /// </summary>
    List<CanHit> ch;
    public Fighter parent;
    bool b;

    public ParticleSystem effect;

    void Awake()
    {
        ps = GetComponentInChildren<ParticleSystem>();
        ch = new List<CanHit>();
    }

    // Update is called once per frame
    void Update()
    {
        // The first frame only sets the flag, so the sweep and countdown begin on the following
        // frame.
        if (!b)
        {
            b = true;
            return;
        }
        t -= Time.deltaTime;
        if (t < 0)
        {
            ps.Stop();

            if (ps.particleCount == 0)
            {
                Destroy(gameObject);
            }
            return;
        }
        else
        {
            Vector3 dir = transform.forward.normalized;
            dir *= 20f;
            float zdist = Mathf.Abs(dir.z);
            // Caps the beam's depth at OmenShot.Z_THRESHOLD. With z at 5 and the threshold at 3,
            // diff is 2 and the vector is scaled by 0.6, making z exactly 3.
            float diff = zdist - OmenShot.Z_THRESHOLD;
            if (diff > 0)
            {
                dir *= 1 - (diff / zdist);
            }
            Zap(dir);
        }
    }
    /// <summary>
    /// The parameter is a Vector2, so the direction's z part is dropped and the cast runs in the 2D
    /// plane.
    /// </summary>
    void Zap(Vector2 v)
    {
        foreach (RaycastHit2D r in Physics2D.CircleCastAll(transform.position, 0.4f, v, v.magnitude))
        {
            Fighter f = r.collider.GetComponent<Fighter>();
            if (f != parent && f != null)
            {
                if (!ch.Contains(f))
                {
                    ch.Add(f);
                    Hit h = FTools.Create("Hitboxes/Omen Laser Explosion").GetComponent<Hit>();
                    h.transform.position = r.point;
                    h.direction = v.normalized;
                    // A power of 0.5 gives the hitbox 1.5 times its prefab power.
                    h.power = h.power * (1f + power);
                    h.parent = parent;
                    h.hurtParent = false;
                }
            }
        }
    }
}
