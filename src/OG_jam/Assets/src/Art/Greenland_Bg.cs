/*
 * Each frame, gives the object a random scale of -2 to 2 per axis, where negative values mirror
 * it, and nudges its local position by a small random x/y step.
 */
using UnityEngine;

public class Fuckingoh : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
        transform.localScale = new Vector3(Random.RandomRange(-2f, 2f), Random.RandomRange(-2f, 2f), Random.RandomRange(-2f, 2f));
        transform.localPosition += (Vector3)Random.insideUnitCircle * Time.deltaTime;
    }
}
