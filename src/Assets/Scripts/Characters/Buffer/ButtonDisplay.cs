/*
 * Shows the label and colour for one named input. Each frame it tries to fetch a Joystick from
 * JoystickManager, using the fighter's player when a fighter is set and otherwise the player
 * field. Once a joystick is found, the text and colour are set that once and never refreshed.
 */
using UnityEngine;

public class ButtonDisplay : MonoBehaviour
{
    public string input = "A";
    public int player = -1;

    [Header("Fill any of the following fields to retrieve a joystick")]
    public Fighter fighter;
    
    [Header("Sprites/text etc")]
    public SpriteRenderer button;
    public SpriteRenderer bg;
    public TextMesh text;

    Joystick joy;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // The lookup is retried every frame until it returns a joystick.
        if (joy == null)
        {
            if (fighter != null)
            {

                joy = JoystickManager.GetPlayerJoystick(fighter.player);
            }
            else if (player >= 0)
            {
                joy = JoystickManager.GetPlayerJoystick(player);
            }


            if (joy != null)
            {
                text.text = joy.GetInputName(input);
                // The colour is looked up by the displayed input name, not by the raw input key.
                button.color = joy.GetButtonColor(text.text, true);
            }
        }
    }
}
