/*
 * Recolors, re-sprites or re-materials this renderer once at Start, using the skin entry indexed
 * by the owning fighter's skin. Only the properties whose change flags are set are overridden. The
 * fighter is looked up through the parents in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

public class FighterSkinnedSprite : MonoBehaviour
{
    [System.Serializable]
    public class Skin
    {
        public bool change_sprite;
        public Sprite sprite;
        public bool change_color;
        public Color color;
        public bool change_material;
        public Material material;
    }
    public List<Skin> skins = new List<Skin>();
    

    SpriteRenderer sr;
    Fighter fighter;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
        fighter = FTools.GetComponentInParents<Fighter>(transform);
    }
    void Start()
    {
        // An index past the end of the list leaves the renderer as authored. For example, skin 2
        // with two entries applies nothing.
        if(skins.Count > fighter.skin)
        {
            Skin s = skins[fighter.skin];
            if (s.change_color)
                sr.color = s.color;
            if (s.change_sprite)
                this.sr.sprite = s.sprite;
            if (s.change_material)
                sr.material = s.material;
        }
    }
}
