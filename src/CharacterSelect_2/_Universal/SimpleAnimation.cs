/*
 * Plays the frames in order, holding each one for timePerFrame seconds. At the end it restarts
 * when looping, or destroys the object if destroyOnEnd is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    public Sprite[] frames;
    public float timePerFrame = 0.1f;
    public bool loop = true;

    public bool playOnStart = true;

    public bool destroyOnEnd;

    SpriteRenderer sr;
    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        if (playOnStart)
        {
            StartCoroutine(Animate());
        }
    }

    IEnumerator Animate()
    {
        for(int i=0; i< frames.Length; i++)
        {
            sr.sprite = frames[i];
            yield return new WaitForSeconds(timePerFrame);
        }
        if(loop)
        {
            StartCoroutine(Animate());
        }
        else if(destroyOnEnd)
        {
            Destroy(gameObject);
        }
    }
}
