/*
 * Flickers the sprite while active is set, showing it when the sine of level time times 200 is
 * positive and hiding it otherwise. Each time it reappears, its height gets a random stretch, and
 * when inactive the sprite stays hidden.
 */
using UnityEngine;
using UnityEngine.Events;

public class JitsuRocketEffect : MonoBehaviour
{
    public bool active;
    private SpriteRenderer sr;
    private Vector3 basescale;
    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        sr.enabled = false;
        // Scale is captured once so each jitter starts from the original size and does not build
        // up.
        basescale = transform.localScale;
    }
    private void Update()
    {
        if (active)
        {
            if (Mathf.Sin(Time.timeSinceLevelLoad * 200) > 0)
            {
                if (sr.enabled == false)
                {
                    sr.enabled = true;
                    // The y offset is drawn from -0.1 to 0.2, so the flame grows more often than
                    // it shrinks.
                    transform.localScale = basescale + new Vector3(0, Random.Range(-0.1f, 0.2f), 0);
                }
            }
            else
            {
                if (sr.enabled == true)
                {
                    sr.enabled = false;
                }
            }
        }
        else
        {
            sr.enabled = false;
        }
    }
}
