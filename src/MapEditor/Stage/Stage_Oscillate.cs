using UnityEngine;

public class Stage_Oscillate : MonoBehaviour
{
    public float mag = 50;
    public float spd = 1;
    public float starting_t;

    Vector3 home;
    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
