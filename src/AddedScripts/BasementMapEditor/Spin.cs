using UnityEngine;

public class Spin : MonoBehaviour
{
    public float speed = 100;
    public bool start_random;
    // Start is called before the first frame update
    void Start()
    {
        if(start_random)
        {
            transform.Rotate(Vector3.forward * Random.Range(0f, 360f));
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.Rotate(Vector3.forward * speed * Time.deltaTime);
    }
}
