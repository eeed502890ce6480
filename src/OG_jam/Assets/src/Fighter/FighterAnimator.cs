/*
 * Makes a child sprite rig follow its parent's SpriteRenderer. Each frame it copies the parent's
 * color to every SpriteRenderer found under this object at Awake, and mirrors the x scale when the
 * parent is flipped. Renderers added after Awake are not tinted.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterAnimator : MonoBehaviour
{
        [Header("Make sure parent of this script has a Spriterenderer that gets flipped")]
    private SpriteRenderer parentSr;
    private Vector3 basescale;
    List<SpriteRenderer> allSprites = new List<SpriteRenderer>();
    private void Awake()
    {
        parentSr = transform.parent.GetComponent<SpriteRenderer>();
        basescale = transform.localScale;

        allSprites.AddRange(GetComponentsInChildren<SpriteRenderer>());
    }

    private void Update()
    {
        if (parentSr != null)
        {
            for(int i =0; i < allSprites.Count; i++)
            {
                allSprites[i].color = parentSr.color;
            }
        }

        // Flipping always negates basescale.x as captured in Awake, so repeated frames never
        // compound the flip.
        if (parentSr.flipX)
            transform.localScale = new Vector3(-basescale.x, basescale.y, basescale.z);
        else
            transform.localScale = basescale;

    }
}
