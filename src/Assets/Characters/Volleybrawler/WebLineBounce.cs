/*
 * Repeatedly waits a random pause, then shakes the object along its own up axis with a sine wave
 * that fades out, forever.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebLineBounce : MonoBehaviour {
    private void Start() {
        StartCoroutine(Rtn());
    }
    private IEnumerator Rtn() {
        while (true) {
            yield return 1;
            // Integer Random.Range gives 10 to 19, so the pause is 2.0 to 3.8 seconds.
            yield return new WaitForSeconds(Random.Range(10, 20) * 0.2f);


            float mag = 3f;
            Vector3 home = transform.position;
            while (mag > 0f) {
                yield return 1;
                // Amplitude falls 10 units per second, so a shake starting at 3 lasts about 0.3
                // seconds.
                mag -= Time.deltaTime * 10;
                transform.position = home + transform.up * Mathf.Sin(Time.timeSinceLevelLoad * 200) * mag;
            }
        }
    }
}
