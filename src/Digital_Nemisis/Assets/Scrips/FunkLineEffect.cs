/*
 * Drives two sets of two-point line renderers. staticLines are reshuffled every 0.05 s for as long
 * as the object lives. lines are hidden in Awake and only appear during each half-second Pulse
 * burst. On each tick, a line is enabled and then either hidden, left at its old endpoints, or
 * given new ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FunkLineEffect : MonoBehaviour
{
    public static FunkLineEffect inst;

    public List<LineRenderer> lines;
    public List<LineRenderer> staticLines;

    private void Awake()
    {
        inst = this;

        for (int i = 0; i < lines.Count; i++)
            lines[i].enabled = false;
    }

    void Start()
    {
        StartCoroutine(_StaticRtn());
    }

    IEnumerator _StaticRtn()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.05f);
            for (int i = 0; i < staticLines.Count; i++)
            {
                staticLines[i].enabled = true;
                // There is a 1-in-7 chance the line is hidden. Of the lines that stay visible,
                // half keep their previous endpoints.
                if (Random.Range(0, 7) == 0)
                {
                    staticLines[i].enabled = false;
                }
                else if (Random.Range(0, 2) == 0)
                    continue;
                Vector2 a = Random.insideUnitCircle.normalized * 45;

                // The first point lies on a circle of radius 45. The second is its mirror plus a
                // random offset of up to 45, so each line roughly crosses the centre.
                staticLines[i].SetPositions(new Vector3[2] { a, -a + (Vector2)Random.insideUnitCircle * 45 });
            }
        }
    }

    public void Pulse()
    {
        StartCoroutine(_Pulse());
    }

    /// <summary>
    /// Each Pulse call runs its own coroutine, so overlapping pulses all write to the same
    /// renderers.
    /// </summary>
    IEnumerator _Pulse()
    {
        float t = 0.5f;
        while (t > 0)
        {
            yield return new WaitForSeconds(0.05f);
            t -= 0.05f;
            for (int i = 0; i < lines.Count; i++)
            {
                lines[i].enabled = true;
                // The hide chance grows as t falls. After the first tick t is 0.45, so a roll
                // above 0.45 (10% of the range) hides the line. Near the end almost every line is
                // hidden.
                if (Random.Range(0f, 0.5f) > t)
                {
                    lines[i].enabled = false;
                }
                else if (Random.Range(0, 2) == 0)
                    continue;
                Vector2 a = Random.insideUnitCircle.normalized * 100;

                lines[i].SetPositions(new Vector3[2] { a, -a + (Vector2)Random.insideUnitCircle * 30 });
            }
        }

        // Once the burst ends, every pulse line is hidden again.
        for (int i = 0; i < lines.Count; i++)
            lines[i].enabled = false;
    }
}
