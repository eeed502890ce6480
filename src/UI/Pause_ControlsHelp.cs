using UnityEngine;
using UnityEngine.UI;

public class Pause_ControlsHelp : MonoBehaviour
{
    // Use this for initialization
    Vector3 home_scale;
    void Start()
    {
        home_scale = transform.localScale;
        transform.localScale = Vector3.zero;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 v = Vector3.zero;
        if (FFF.PAUSE)
        {
            v = home_scale;
        }

        transform.localScale = Vector3.Lerp(transform.localScale, v, Time.unscaledDeltaTime * 22);
    }
}
