/*
 * Spins the object about its up axis at a rate that drifts between 0 and 12 degrees per second
 * over a cycle of about 31 seconds.
 */
using UnityEngine;

public class NeoSaltLakeRotateBG : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
        float degreesPerSecond = (1f + Mathf.Sin(Time.time * 0.2f)) * 6f;
        base.transform.Rotate(Vector3.up, degreesPerSecond * Time.deltaTime);
    }
}
