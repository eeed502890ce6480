/*
 * Mirrors its parent Text's string into its own Text every frame as an outline copy. The copy is
 * tinted with the owning player's color, or black when setColor is off. The player number comes
 * from the nearest PercentBar above it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PercentOutline : MonoBehaviour
{
    public bool setColor = true;
    // Use this for initialization
    Text parent;
    Text tex;
    PercentBar pbParent;

    void Start()
    {
        pbParent = GetComponentInParent<PercentBar>();
        Color c = CharacterColors.inst.colors[pbParent.player - 1];
        if (setColor)
            GetComponent<UnityEngine.UI.Text>().color = c;
        else
            GetComponent<UnityEngine.UI.Text>().color = Color.black;

        
        parent = transform.parent.GetComponent<Text>();
        GetComponent<UnityEngine.UI.Text>().text = parent.text;
        tex = GetComponent<UnityEngine.UI.Text>();
    }

    /// <summary>
    /// Copying in LateUpdate picks up text set during Update in the same frame.
    /// </summary>
    void LateUpdate()
    {
        tex.text = parent.text;
    }
}
