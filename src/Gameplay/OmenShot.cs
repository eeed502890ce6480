/*
 * Moves a projectile along the depth axis and restyles it by its distance from the play plane.
 * Within Z_THRESHOLD it eases toward white and normal size, and its collider is on. Between one
 * and two thresholds it eases toward half alpha, and farther out it eases toward clear. On the
 * negative-z side it grows, and on the positive side it shrinks.
 */
using UnityEngine;

public class OmenShot : MonoBehaviour
{
    public static readonly float Z_THRESHOLD = 3f;

    public float z_velocity;

    ParticleSystem ps;
    Collider2D col;

    Color c = Color.white;
    float scale = 1;
    Vector3 base_scale;

    static Color halfc = new Color(1, 1, 1, 0.5f);

    void Awake()
    {
        ps = GetComponent<ParticleSystem>();
        base_scale = transform.localScale;
        col = GetComponent<Collider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 v = transform.position;
        v.z += z_velocity * Time.deltaTime;
        transform.position = v;
        float zdist = Mathf.Abs(v.z);

        if (zdist < Z_THRESHOLD)
        {
            // Lerping by frame time eases the color and scale toward their targets over several
            // frames instead of snapping.
            c = Color.Lerp(c, Color.white, Time.deltaTime * 2);
            scale = Mathf.Lerp(scale, 1, Time.deltaTime);
        }
        else
        {
            if (zdist < Z_THRESHOLD * 2)
            {
                c = Color.Lerp(c, halfc, Time.deltaTime * 2);

                // t runs from 0 to 1 across the middle band. At a z of -4.5 it is 0.5 and the
                // target scale is 2.5, while at 4.5 the target is 0.75.
                float t = zdist - Z_THRESHOLD;
                t /= Z_THRESHOLD;

                if (v.z < 0)
                {
                    scale = Mathf.Lerp(scale, 2 + t * 1f, Time.deltaTime);
                }
                else
                {
                    scale = Mathf.Lerp(scale, 1 - t * 0.5f, Time.deltaTime);
                }
            }
            else
            {
                c = Color.Lerp(c, Color.clear, Time.deltaTime * 2);
                if (v.z < 0)
                {
                    scale = Mathf.Lerp(scale, 4, Time.deltaTime);
                }
                else
                {
                    scale = Mathf.Lerp(scale, 0, Time.deltaTime);
                }
                
                
            }
        }

        var m = ps.main;
        m.startColor = c;
        transform.localScale = base_scale * scale;
        // Only shots within the threshold can collide, and OmenLaser caps its beam depth to the
        // same limit.
        col.enabled = zdist < Z_THRESHOLD;
    }
}
