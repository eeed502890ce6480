using UnityEngine;

public class ColorizeToFighter : MonoBehaviour
{
    public Fighter parent;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<SpriteRenderer>().color = parent.myColor;
    }
}
