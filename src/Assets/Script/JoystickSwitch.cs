/*
 * Shows a player's current controller type as a button and, while a finger hovers over it, fans
 * out buttons for the other types so that a click switches the type through JoystickManager. Start
 * builds one transparent image per entry of possible_joysticks. Each frame, Update calls Refresh
 * to read the player's joystick and set the base sprite, then tracks hovering fingers and moves
 * each option toward its slot or back to the centre. CPU players and players without a joystick
 * hide the base button.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JoystickSwitch : MonoBehaviour
{
    public int player = 1;
    List<Image> joystick_buttons = new List<Image>();
    List<Vector3> positions = new List<Vector3>();
    /// <summary>
    /// Matched to joystick_sprites by index, so joystick_sprites needs at least as many entries.
    /// </summary>
    public List<string> possible_joysticks;
    public List<Sprite> joystick_sprites;
    public Image base_joystick_button;
    public Collider2D col;

    private bool active = false;
    private bool overlapping;
    void Start()
    {
        float angle = Mathf.PI/2.0f;
        if(transform.position.y < 0)
        {
            angle = Mathf.PI*3.0f/2.0f;
        }
        // Slots sit 70 units out and 30 degrees apart, starting straight up when the object is
        // above y = 0 and straight down below it; the sign flip makes the fan always turn toward
        // the x = 0 side.
        float increment = -Mathf.PI*1f/6.0f;
        if((transform.position.y < 0) != (transform.position.x > 0))
        {
            increment = -increment;
        }
        for(int i = 0; i < possible_joysticks.Count; i++)
        {
            Image img = Object.Instantiate(base_joystick_button.gameObject).GetComponent<Image>();
            joystick_buttons.Add(img);
            img.sprite = joystick_sprites[i];
            img.SetAlpha(0);
            img.transform.SetParent(transform);
            img.transform.localPosition = Vector3.zero;
            positions.Add(new Vector3(Mathf.Cos(angle),Mathf.Sin(angle))*70);
            angle += increment;
        }
    }

    void Update()
    {
        Refresh();
        if(!active)
        {
            base_joystick_button.enabled = false;
            return;
        }
        base_joystick_button.enabled = true;
        int handsOver = 0;
        foreach(Hand h in Hand.allHands)
        {
            Vector2 fingerPos = h.Finger().transform.position;
            // Once a finger is over the button, the wider col area is tested instead of the base
            // button, so the fan stays open while the finger moves onto an option.
            if(overlapping)
            {
                if(col.OverlapPoint(fingerPos))
                {
                    h.no_rotate = true;
                    handsOver++;
                }
            }
            else
            {
                if(base_joystick_button.GetComponent<Collider2D>().OverlapPoint(fingerPos))
                {
                    h.no_rotate = true;
                    handsOver++;
                }
            }
        }
        overlapping = handsOver > 0;
        int number_of_visible = 0;
        for(int i = 0; i < joystick_buttons.Count; i++)
        {
            Image jb = joystick_buttons[i];
            // The option matching the current type is hidden, and visible options take slots by
            // their visible count, so the fan has no gaps.
            jb.enabled = jb.sprite != base_joystick_button.sprite;
            HopAround jb_hop = jb.GetComponent<HopAround>();
            if(overlapping && jb.enabled)
            {
                Vector3 targetPosition = positions[number_of_visible];
                jb_hop.MoveHome(Vector3.Lerp(jb_hop.Home(),targetPosition,Time.deltaTime*4));
                float alpha_target = 0.5f;
                Collider2D coljb = jb.GetComponent<Collider2D>();
                foreach(Hand h in Hand.allHands)
                {
                    Vector2 fingerPos = h.Finger().transform.position;
                    if(coljb.OverlapPoint(fingerPos))
                    {
                        alpha_target = 1f;
                        // The first hand over this option decides: without a click the hand loop
                        // stops, and with a click the type switches and the frame ends early.
                        if(!h.Click())
                        {
                            break;
                        }
                        JoystickManager.DemandJoystickTypeSwitch(player,possible_joysticks[i]);
                        Refresh();
                        return;
                    }
                }
                jb.MoveAlphaToward(alpha_target,Time.deltaTime*4);
            }
            else
            {
                jb_hop.MoveHome(Vector3.Lerp(jb_hop.Home(),Vector3.zero,Time.deltaTime*4));
                jb.MoveAlphaToward(0,Time.deltaTime*4);
            }
            if(jb.enabled)
            {
                number_of_visible++;
            }
        }
    }

    void Refresh()
    {
        Joystick j = JoystickManager.GetPlayerJoystick(player);
        if(j == null)
        {
            active = false;
            return;
        }
        if(j is Joystick_CPU)
        {
            active = false;
            return;
        }
        active = true;
        Sprite s = null;
        for(int i = 0; i < possible_joysticks.Count; i++)
        {
            if(j.type.Equals(possible_joysticks[i]))
            {
                s = joystick_sprites[i];
                break;
            }
        }
        base_joystick_button.sprite = s;
    }
}
