/*
 * Eases one shop row's text and background colors toward a target each frame based on the selected
 * and equipped flags that JitsuShop sets. A selected row shows black text on white. An equipped
 * unselected row shows black text on equippedColor. Any other row shows white text on black. The
 * price text always copies the name color.
 */
using UnityEngine;

public class JitsuShopItem : MonoBehaviour
{
    public TextMesh name;
    public TextMesh price;
    public SpriteRenderer bg;
    public bool selected;

    public bool equipped;
    public Color equippedColor;

    void Update()
    {
        if (equipped)
        {
            if (selected)
            {
                // Color.Lerp clamps its factor to 1, so with Time.deltaTime * 100 the change is
                // immediate at frame times of 0.01 s or more and only eased at faster frame rates.
                name.color = Color.Lerp(name.color, Color.black, Time.deltaTime * 100);
                price.color = name.color;
                bg.color = Color.Lerp(bg.color, Color.white, Time.deltaTime * 100);
            }
            else
            {
                name.color = Color.Lerp(name.color, Color.black, Time.deltaTime * 100);
                price.color = name.color;
                bg.color = Color.Lerp(bg.color, equippedColor, Time.deltaTime * 100);
            }
        }
        else
        {
            if (selected)
            {
                name.color = Color.Lerp(name.color, Color.black, Time.deltaTime * 100);
                price.color = name.color;
                bg.color = Color.Lerp(bg.color, Color.white, Time.deltaTime * 100);
            }
            else
            {
                name.color = Color.Lerp(name.color, Color.white, Time.deltaTime * 100);
                price.color = name.color;
                bg.color = Color.Lerp(bg.color, Color.black, Time.deltaTime * 100);
            }
        }
    }
}
