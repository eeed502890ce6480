/*
 * Spawns a moving platform every half second plus one frame for as long as this component lives.
 * Each one is placed on a circle of radius 30 around the origin.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlatformStorm : MonoBehaviour
{
    public MovePlatform_Target prefab;

    IEnumerator Start()
    {
        while (true)
        {
            MovePlatform_Target t;
            yield return new WaitForSeconds(0.5f);
            t = Instantiate(prefab.gameObject).GetComponent<MovePlatform_Target>();
            t.transform.position = Random.insideUnitCircle.normalized * 30;
            // Aims at the point opposite the spawn, shifted by up to 15 units, so each platform
            // crosses the middle. Speed ranges from 1 to 3, and scale from 1 to 1.5 times.
            t.target = -(Vector2)t.transform.position + Random.insideUnitCircle * 15;
            t.speed = 1 + Random.Range(0, 2f);
            t.transform.localScale *= Random.Range(1, 1.5f);
            t.sin_add_mag = t.sin_add_mag * Random.Range(0, 1f);

            yield return 1;
        }
    }
}
