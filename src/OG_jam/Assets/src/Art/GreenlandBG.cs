/*
 * Streams rings of prefab copies from far down the z axis toward the camera at 6000 units per
 * second. Each ring has between 4 and 20 copies, spaced evenly on a radius-70 circle with random
 * rotations, and a new ring spawns every 0.571 s. Copies that pass z = -100 are deactivated and
 * pooled for reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GreenlandBG : MonoBehaviour
{
    public GameObject prefab;

    List<GameObject> actives = new List<GameObject>();
    List<GameObject> free = new List<GameObject>();
    float speed = 6000;
    float radius = 70;

    IEnumerator Start()
    {
        // The template is hidden, so Instantiate clones it inactive. That is why GetObject
        // activates new copies.
        prefab.SetActive(false);
        float TIME_PER = 0.571f;
        // At 6000 units per second, a copy spawned here reaches -100 after about (17142.857 + 100)
        // / 6000 = 2.87 s, so about five rings are in flight at once.
        float z = 17142.857f;
        while (true)
        {
            yield return new WaitForSeconds(TIME_PER);
            // When the sine is -1 the count is 4 + 0 × 8 = 4. When it is +1 the count is 4 + 2 × 8
            // = 20.
            int count = Mathf.RoundToInt(4 + (1 + Mathf.Sin(Time.time * 0.5f)) * 8);
            float step = Mathf.PI * 2 / count;
            float angle = 0 + Time.time % (Mathf.PI * 2);
            for (int i = 0; i < count; i++)
            {
                Vector3 pos = new Vector3(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius, z);
                GameObject obj = GetObject();
                obj.transform.position = pos;
                obj.transform.eulerAngles = new Vector3(Random.Range(-180f, 180f), Random.Range(-180f, 180f), Random.Range(-180f, 180f));
                actives.Add(obj);
                angle += step;
            }
        }
    }

    GameObject GetObject()
    {
        // Reuses pooled objects from the front of the list before creating new ones.
        if (free.Count > 0)
        {
            GameObject reused = free[0];
            free.RemoveAt(0);
            reused.SetActive(true);
            return reused;
        }
        GameObject created = Object.Instantiate(prefab);
        created.SetActive(true);
        return created;
    }

    void Update()
    {
        for (int i = 0; i < actives.Count; i++)
        {
            actives[i].transform.position += new Vector3(0, 0, -speed * Time.deltaTime);
            if (actives[i].transform.position.z < -100)
            {
                free.Add(actives[i]);
                actives[i].SetActive(false);
                // The step back is needed because RemoveAt shifts the next element into slot i.
                actives.RemoveAt(i);
                i--;
            }
        }
    }
}
