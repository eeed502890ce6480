/*
 * Pushes one other fighter whose collider stays in this trigger sideways, away from the parent
 * fighter, by adding to that fighter's shove each frame.
 */
using UnityEngine;

public class Shover : MonoBehaviour
{
    Fighter currentlyShoving;
    Fighter parent;

    void Start()
    {
        parent = transform.root.GetComponent<Fighter>();
    }

    void Update()
    {
        if(currentlyShoving != null)
        {
            float x_dist = currentlyShoving.transform.position.x - parent.transform.position.x;
            if(x_dist != 0)
            {
                // The push shrinks with distance: at x_dist 0.5 it is 4 per second, and below 0.2
                // it is clamped to 10.
                float shove = 2f / x_dist;
                if(Mathf.Abs(shove) > 10)
                {
                    shove = 10 * Mathf.Sign(shove);
                }
                currentlyShoving.shove += new Vector2(shove * Time.deltaTime, 0);
            }
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        Fighter f = col.transform.root.GetComponent<Fighter>();
        if(f != null && f != parent)
        {
            currentlyShoving = f;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // Only the tracked fighter is released here; when any other fighter leaves, nothing
        // changes.
        if(col.transform.root.GetComponent<Fighter>() == currentlyShoving)
        {
            currentlyShoving = null;
        }
    }
}
