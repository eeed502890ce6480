/*
 * Sways the object's local rotation endlessly: pitch and yaw follow separate sine waves with their
 * own amplitudes and speeds, advanced each frame by elapsed time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wobble : MonoBehaviour {
    public float ymag = 7;
    public float xmag = 4;
    public float yspd = 0.45f;
    public float xspd = 0.25f;

    private void Start() {
        StartCoroutine(WobbleRtn());
    }
    private void Update() {

    }
    private IEnumerator WobbleRtn() {
        float xt = 0;
        float yt = 0;
        while (true) {
            yield return 1;

            // Adding half of xmag shifts the pitch, so with xmag 4 it swings from -2 to 6 degrees.
            transform.localRotation = Quaternion.Euler(new Vector3((Mathf.Sin(xt) * xmag) + 0.5f * xmag, Mathf.Sin(yt) * ymag, 0f));

            // Phases grow in radians, scaled by frame time, so the sway speed does not depend on
            // frame rate.
            xt += Time.deltaTime * xspd;
            yt += Time.deltaTime * yspd;
        }
    }
}
