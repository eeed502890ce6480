/*
 * Keeps per-player colours on a singleton set in Awake; GetColor maps 1-based player numbers to
 * them.
 */
using UnityEngine;

public class CharacterColors : MonoBehaviour
{
    public Color[] colors;
    public static CharacterColors inst;

    private void Awake()
    {
        inst = this;
    }

    public static Color GetColor(int player)
    {
        // Player 1 maps to colors[0].
        int pn = player - 1;
        if(inst == null)
        {
            // Returns clear when no instance has run Awake.
            return Color.clear;
        }
        return inst.colors[pn];
    }
}
