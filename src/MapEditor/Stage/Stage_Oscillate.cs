/*
 * Swings the object left and right around its starting local position on a sine wave with
 * amplitude mag, speed spd and phase offset starting_t.
 */
using UnityEngine;

public class Stage_Oscillate : MonoBehaviour
{
    public float mag = 50;
    public float spd = 1;
    public float starting_t;

    Vector3 home;
    void Awake()
    {
        home = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = home + Vector3.right * Mathf.Sin((Time.timeSinceLevelLoad + starting_t) * spd) * mag;
    }
}
