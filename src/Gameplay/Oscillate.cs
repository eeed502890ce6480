/*
 * Spins an object by per-axis rates in degrees per second, and every frame those rates decay
 * toward zero, even while the spin is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class Oscillate : MonoBehaviour
{
    public float xr = 45f;
    public float yr = 45f;
    public float zr = 45f;
    Rigidbody2D rig;

    float xt;
    float yt;
    float zt;

    public bool spin_paused;

    private void Awake()
    {
        rig = GetComponentInParent<Rigidbody2D>();
    }
    // Update is called once per frame
    void Update()
    {
        Vector3 v = new Vector3(xr, yr, zr);
        Slowdown(Time.deltaTime * 0.3f);

        if (!spin_paused)
        {
            transform.Rotate(new Vector3(v.x, v.y, v.z) * Time.deltaTime);
        }
    }

    public void Slowdown(float d)
    {
        // Each rate's step toward zero is proportional to its own size, so it decays roughly
        // exponentially. At a rate of 45 and a 0.016 second frame, the step is 45 × 0.0048 ≈ 0.22.
        xr = FTools.FloatMoveToward(xr, 0, Mathf.Abs(xr) * d);
        yr = FTools.FloatMoveToward(yr, 0, Mathf.Abs(yr) * d);
        zr = FTools.FloatMoveToward(zr, 0, Mathf.Abs(zr) * d);
    }

    /// <summary>
    /// Length of the rate vector, the combined spin speed.
    /// </summary>
    public float Magnitude()
    {
        return Mathf.Sqrt(xr * xr + yr * yr + zr * zr);
    }
}
