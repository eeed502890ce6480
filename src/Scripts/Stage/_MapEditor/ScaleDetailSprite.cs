/*
 * Swaps the sprite to match the object's x scale by picking the last index whose threshold in
 * scales is at most that scale, with 0 as the default.
 */
using UnityEngine;

public class ScaleDetailSprite : MonoBehaviour
{

    public float[] scales;
    public Sprite[] sprites;
    public SpriteRenderer sr;

    void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
        int index = 0;
        for(int i=0; i< scales.Length; i++)
        {
            if(transform.localScale.x >= scales[i])
            {
                index = i;
            }
        }
        if (sr.sprite != sprites[index])
        {
            sr.sprite = sprites[index];
        }
    }
}
