/*
 * Drives one character cell in the selection grid. It loads the cell's sprite from Resources by
 * its lower-cased name, or greys the cell out when the name is empty. Cells with a name register
 * themselves in the shared allChars list. Other code sets highlighting each frame, and selectTimer
 * makes the highlight blink.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharSelectBox : MonoBehaviour
{
    public static List<CharSelectBox> allChars;
    public string charName = "lettuce";

    public GameObject highlight;
    public Image charSprite;
    public Font font;
    BoxCollider2D col;

    public bool highlighting = false;
    public float selectTimer = 0f;

    public BoxCollider2D Col() { return col; }

    void Awake()
    {
        highlight = transform.Find("Highlight").gameObject;
        // All scene objects run Awake before any Start, so this reset comes before the cells add
        // themselves in Start.
        allChars = new List<CharSelectBox>();
        SetChar(charName);
        col = GetComponent<BoxCollider2D>();
    }

    private void Start()
    {
        // Cells with an empty name are never added to allChars.
        if (!charName.Equals(""))
        {
            allChars.Add(this);
        }
    }

    public void SetChar(string n)
    {
        charName = n;
        charSprite.sprite = Resources.Load<Sprite>("Characters/" + n.ToLower());

        // An empty name loads a placeholder sprite, shrinks and fades it, and darkens every child
        // Image halfway to black.
        if(n.Equals(""))
        {
            charSprite.sprite = UnityEngine.Resources.Load<Sprite>("prevent");
            charSprite.GetComponentInChildren<Mask>().enabled = false;
            charSprite.transform.localPosition = Vector3.zero;
            charSprite.transform.localScale *= 0.55f;
            FTools.SetAlpha(charSprite,0.7f);

            
            foreach(Image i in GetComponentsInChildren<Image>())
            {
                i.color = Color.Lerp(i.color, Color.black, 0.5f);
            }
        }
    }


    // Update is called once per frame
    void Update()
    {
        // Shows last frame's flag and then clears it, so a caller must set highlighting on every
        // frame it wants the highlight shown.
        highlight.SetActive(highlighting);
        highlighting = false;

        if (selectTimer > 0)
        {
            // Toggles every 1/12 s: at selectTimer 0.5, floor(6) is even, so the highlight is
            // shown.
            if(Mathf.FloorToInt(selectTimer * 12) % 2 == 0)
            {
                highlight.SetActive(true);
            }
            selectTimer -= Time.deltaTime;
        }
    }
}
