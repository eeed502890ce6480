/*
 * Floats a fighter's label above it and pulls it toward the camera, with the text taken from
 * FFF.tags by player number. The label shrinks away while the fighter is hiding, and it
 * deactivates itself once the fighter is gone.
 */
using UnityEngine;

public class FighterTag : MonoBehaviour
{
    public Fighter parent;
    public TextMesh tm;
    public SpriteRenderer box;
    Vector3 basescale;
    private void Awake()
    {
        basescale = transform.localScale;
    }
    private void Update()
    {
        if (parent == null)
        {
            gameObject.SetActive(false);
            return;
        }

        Vector3 wpos = parent.transform.position + new Vector3(0, 2.25f);
        // Moves the label up to 1 unit toward the main camera.
        wpos = Vector3.MoveTowards(wpos, Camera.main.transform.position, 1);
        tm.text = FFF.tags[parent.player];

        transform.position = wpos;
        if(parent.hiding)
        {
            // At 60 fps, 100 × deltaTime is about 1.67, which Lerp clamps to 1, so the scale
            // effectively snaps in a single frame.
            transform.localScale = Vector3.Lerp(transform.localScale, Vector3.zero, Time.deltaTime * 100);
        }
        else
        {
            transform.localScale = Vector3.Lerp(transform.localScale, basescale, Time.deltaTime * 100);
        }
    }
}
