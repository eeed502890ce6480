/*
 * Draws the parent Buffer's buffer entries as rune sprites in two columns, with the rows stacking
 * upward. It creates SpriteRenderer children on demand and hides any surplus instead of destroying
 * it. Each rune floats slightly and sways against the parent Rigidbody2D's smoothed velocity and
 * acceleration, more strongly on higher rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class Buffer_Buffer : MonoBehaviour
{
    public Buffer parent;
    public Sprite[] rune_sprites;
    public List<SpriteRenderer> runes = new List<SpriteRenderer>();
    public Vector3[] guides_row;
    public float height_per_row;

    Vector2 bend = Vector2.zero;
    Vector2 acc = Vector2.zero;
    Vector2 prev_velocity = Vector2.zero;
    private void Update()
    {
        // Acceleration is the velocity change between frames; it is divided by deltaTime and
        // negated so the runes lean against the motion.
        Vector2 _acc = parent.GetComponent<Rigidbody2D>().velocity - prev_velocity;
        prev_velocity = parent.GetComponent<Rigidbody2D>().velocity;
        // A zero deltaTime, for example while paused, would divide by zero, so the acceleration is
        // zeroed instead.
        if (Time.deltaTime > 0f)
        {
            _acc = _acc / Time.deltaTime;
            _acc = _acc* -1f;
        }
        else
        {
            _acc = Vector2.zero;
        }
        acc = Vector2.Lerp(acc, _acc, Time.deltaTime * 5);
        bend = Vector2.Lerp(bend, -parent.GetComponent<Rigidbody2D>().velocity, Time.deltaTime * 1f);

        if (parent != null)
        {
            // amount is the larger of the two counts, so one loop both grows the pool and hides
            // extra runes.
            int amount = runes.Count;
            if (parent.buffer.Count > amount)
            {
                amount = parent.buffer.Count;
            }

            for (int i = 0; i < amount; i++)
            {
                if(i >= runes.Count)
                {
                    runes.Add(null);
                }
                if (runes[i] == null)
                {
                    runes[i] = (new GameObject("Rune")).AddComponent<SpriteRenderer>();
                    runes[i].transform.parent = this.transform;
                    runes[i].transform.localPosition = Vector2.zero;
                }
                if (i >= parent.buffer.Count)
                {
                    runes[i].gameObject.SetActive(false);
                }
                else
                {
                    
                    // Each buffer value indexes rune_sprites, so it must be within that array.
                    runes[i].sprite = rune_sprites[parent.buffer[i]];

                    // Even indices use guides_row[0] and odd ones guides_row[1]; i/2 is the row.
                    // For example, i=5 uses guides_row[1] raised by 2*height_per_row.
                    Vector3 localPos = guides_row[i % 2];
                    localPos.y += height_per_row * (i / 2);
                    localPos += new Vector3(Mathf.Sin(Time.timeSinceLevelLoad *2 + i) *0.05f, Mathf.Sin((Time.timeSinceLevelLoad *2 + i)*5/16) * 0.08f);
                    // Sway grows with the square of the row: row 3 gives 0.3², which is 0.09.
                    float bendSeverity = ((i / 2) * 0.1f);
                    bendSeverity *= bendSeverity;
                    localPos += (Vector3)(((bend*0.25f + acc))*bendSeverity *0.01f);
                    // New or just-reactivated runes snap to a random point within 0.5 of their
                    // target, then glide there at 5 units per second.
                    if(runes[i].transform.localPosition.Equals(Vector2.zero) || !runes[i].gameObject.activeSelf)
                    {
                        runes[i].transform.localPosition = (localPos + (Vector3)UnityEngine.Random.insideUnitCircle * 0.5f);
                    } else
                    {
                        runes[i].transform.localPosition = Vector2.MoveTowards(
                        runes[i].transform.localPosition
                        , localPos
                        , Time.deltaTime * 5
                        );
                    }

                   
                    runes[i].gameObject.SetActive(true);
                }
            }
        }
    }
}
