/*
 * Drives the visual model of an Omen fighter. It flickers while the fighter is helpless and fades
 * a line renderer by how much the model faces along the 2D plane. It also plays a brief jitter
 * between two points whenever the parent Omen posts a warp. The warp coroutine restarts on each
 * enable and clears the parent's warp fields when it finishes, so each posted warp plays once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OmenModel : MonoBehaviour
{
    List<Vector3> baseVerts = new List<Vector3>();

    public float signalStrength;

    public Vector2 direction2D;
    public LineRenderer lr;

    MeshFilter mf;
    Omen parent;
    MeshRenderer mr;

    Fighter fighter;

    /// <summary>
    /// This field is static, so the local position seen by the first model to wake becomes the rest
    /// position for every instance.
    /// </summary>
    private static bool baseposset;
    private static Vector3 basepos;

    private void Awake()
    {
        if (!baseposset)
        {
            basepos = transform.localPosition;
            baseposset = true;
        }
        fighter = transform.parent.GetComponent<Fighter>();
        mr = GetComponent<MeshRenderer>();
        parent = transform.parent.GetComponent<Omen>();
        mf = GetComponent<MeshFilter>();
        mf.mesh.GetVertices(baseVerts);
    }
    private void OnEnable()
    {
        StopAllCoroutines();
        StartCoroutine(WarpRtn());
    }
    IEnumerator WarpRtn()
    {
        while (true)
        {
            yield return 1;
            // A zero vector in warp_from means no warp is pending, so a warp starting exactly at
            // the origin would not play.
            if (parent.warp_from.magnitude > 0)
            {
                transform.position = parent.warp_from;
                if (parent.warp_to.magnitude > 0)
                {
                    List<Vector3> tempv = new List<Vector3>();
                    for (int i = 0; i < baseVerts.Count; i++)
                    {
                        tempv.Add(baseVerts[i]);
                    }

                    List<Vector3> tempv2 = new List<Vector3>();

                    Vector3 ipt = transform.InverseTransformPoint(parent.warp_to - parent.warp_from);
                    for (int i = 0; i < tempv.Count; i++)
                    {
                        tempv2.Add(tempv[i] + ipt);
                    }

                    float t = 0;
                    // t rises by four times the frame time, so the jitter lasts about a quarter
                    // second. Each frame it places the model at a random point on the line from
                    // warp_from to warp_to.
                    while (t < 1)
                    {
                        yield return 1;
                        t += Time.deltaTime * 4;
                        transform.position = Vector3.Lerp(parent.warp_from, parent.warp_to, Random.Range(0f, 1));
                    }

                    parent.warp_from = Vector3.zero;
                    parent.warp_to = Vector3.zero;
                }
            }
            else
            {
                transform.localPosition = basepos;
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        Vector3 fwd = transform.forward.normalized;

        fwd.z = 0;
        // With a unit forward vector, zeroing z leaves the length of its in-plane part. For a z of
        // 0.6 that length is 0.8, squared to 0.64, and the line alpha squares it again to about
        // 0.41.
        signalStrength = (fwd).magnitude;
        signalStrength *= signalStrength;
        direction2D = fwd;
        lr.startColor = new Color(1, 1, 1, signalStrength * signalStrength);
        lr.endColor = new Color(1, 1, 1, signalStrength * signalStrength);

        FlickerUpdate();
    }

    void FlickerUpdate()
    {
        if (fighter.Helpless())
        {
            // The sine plus one runs from 0 to 2, so the renderer shows while the sine exceeds
            // -0.5. That is about two thirds of each cycle, and a cycle lasts roughly 0.04
            // seconds.
            float a = Mathf.Sin(Time.realtimeSinceStartup * 150) + 1;
            mr.enabled = a > 0.5f;
        }
        else
            mr.enabled = true;
    }
}
