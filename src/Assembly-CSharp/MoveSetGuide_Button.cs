/*
 * Shows a controller hint built from layered UI images. Awake collects and hides the
 * CanvasRenderer of every direct child. Set takes a short code string, hides those renderers again
 * and raises only the matching pieces to full opacity. Codes containing "stick" light the stick
 * plus direction arrows. The exact codes "x", "y" and "b" light a shared button base plus a
 * letter, while "rb", "air" and "grd" each light a single image.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MoveSetGuide_Button : MonoBehaviour
{
    /// <summary>
    /// Only direct children are visited, and each must carry a CanvasRenderer, or the SetAlpha call
    /// on the missing component throws.
    /// </summary>
    private void Awake()
    {
        this.children = new List<CanvasRenderer>();
        foreach (object child in base.transform)
        {
            CanvasRenderer childRenderer = ((Transform)child).GetComponent<CanvasRenderer>();
            childRenderer.SetAlpha(0f);
            this.children.Add(childRenderer);
        }
    }

    public void Set(string type)
    {
        // Everything collected in Awake is hidden first, so repeated Set calls never leave a
        // previous hint visible.
        for (int i = 0; i < this.children.Count; i++)
        {
            this.children[i].SetAlpha(0f);
        }
        if (type.Contains("stick"))
        {
            this.stick.SetAlpha(1f);
            type.Replace("stick", "");
            // Each letter is tested separately, so one code can light several arrows: "stickul"
            // shows both up and left. The letters of "stick" itself include none of l, r, u or d.
            if (type.Contains("l"))
            {
                this.left.SetAlpha(1f);
            }
            if (type.Contains("r"))
            {
                this.right.SetAlpha(1f);
            }
            if (type.Contains("u"))
            {
                this.up.SetAlpha(1f);
            }
            if (type.Contains("d"))
            {
                this.down.SetAlpha(1f);
                return;
            }
            return;
        }
        else
        {
            // Outside the stick branch matching is exact and case-sensitive, and an unrecognised
            // code leaves every image hidden.
            if (type.Equals("x"))
            {
                this.button.SetAlpha(1f);
                this.x.SetAlpha(1f);
                return;
            }
            if (type.Equals("y"))
            {
                this.button.SetAlpha(1f);
                this.y.SetAlpha(1f);
                return;
            }
            if (type.Equals("b"))
            {
                this.button.SetAlpha(1f);
                this.b.SetAlpha(1f);
                return;
            }
            if (type.Equals("rb"))
            {
                this.rb.SetAlpha(1f);
                return;
            }
            if (type.Equals("air"))
            {
                this.air.SetAlpha(1f);
                return;
            }
            if (type.Equals("grd"))
            {
                this.grd.SetAlpha(1f);
                return;
            }
            return;
        }
    }

    public CanvasRenderer stick;

    public CanvasRenderer up;

    public CanvasRenderer down;

    public CanvasRenderer left;

    public CanvasRenderer right;

    public CanvasRenderer button;

    public CanvasRenderer x;

    public CanvasRenderer y;

    public CanvasRenderer b;

    public CanvasRenderer rb;

    public CanvasRenderer grd;

    public CanvasRenderer air;

    private List<CanvasRenderer> children;
}
