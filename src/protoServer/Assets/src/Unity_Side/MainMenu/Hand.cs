/*
 * Moves an on-screen cursor hand from a joystick, the mouse, or both combined, and lets player
 * hands pick up and carry CPU hands. Every hand adds itself in Start to the static allHands list,
 * which the first hand to wake creates in Awake. Each frame a CPU hand skips its own movement. It
 * looks for another hand whose finger lies inside its collider and, when that hand clicks, follows
 * its finger. When the carrier releases, cpu_click is true for that frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hand : MonoBehaviour
{
    public int playerNum = 1;

    float t = 0;
    float hide_because_mouse = 0;
    Image image;
    [HideInInspector]
    public bool cpu_click = false;
    public bool help = false;
    [HideInInspector]
    public List<Hand> parent_highlighters = new List<Hand>();

    static Hand inst;
    public static List<Hand> allHands;

    GameObject finger;

    public GameObject Finger()
    {
        return finger;
    }
    public Sprite reg_hand_spr;
    public Sprite cpu_hand_spr;


    public bool no_rotate = false;
    public Hand mastering;

    Collider2D col;

    Vector2 finger_home_pos;
    [HideInInspector]
    public Hand parent_grabber;
    private void Awake()
    {
        col = GetComponent<Collider2D>();
        finger = transform.Find("Finger").gameObject;
        if (inst == null)
        {
            inst = this;
            allHands = new List<Hand>();
        }
        finger_home_pos = finger.transform.localPosition;
    }
    void Start()
    {
        allHands.Add(this);
        image = GetComponent<Image>();
        if (playerNum == -2)
            hide_because_mouse = 5;
        if (playerNum == -2)
            image.enabled = false;
    }

    /// <summary>
    /// Player numbers 1 and up read the joystick's A button, or any face button unless only_A is
    /// set. −1 never clicks, −2 uses the left mouse button, and any other number returns false.
    /// </summary>
    public bool Click(bool only_A = false)
    {
        if (!isActiveAndEnabled)
            return false;
        if (playerNum >= 1)
            return JoystickManager.ButtonDown("A", playerNum)
                || (!only_A && (JoystickManager.ButtonDown("X", playerNum) || JoystickManager.ButtonDown("Y", playerNum) || JoystickManager.ButtonDown("B", playerNum)));
        if (playerNum == -1)
            return false;
        if (playerNum == -2)
            return Input.GetMouseButtonDown(0);
        return false;
    }

    /// <summary>
    /// Works like Click but for held buttons and without the only_A option. The combined −1 hand
    /// falls through to false.
    /// </summary>
    public bool ClickHold()
    {
        if (!isActiveAndEnabled)
            return false;
        if (playerNum >= 1)
            return JoystickManager.ButtonHold("A", playerNum) || JoystickManager.ButtonHold("X", playerNum) 
                || JoystickManager.ButtonHold("Y", playerNum) || JoystickManager.ButtonHold("B", playerNum);
        if (playerNum == -2)
            return Input.GetMouseButton(0);
        return false;
    }

    void Update()
    {
        // This list is cleared each frame and refilled only while this hand is a CPU hand, so it
        // holds the hands pointing at it this frame.
        parent_highlighters.Clear();
        t += Time.deltaTime;
        transform.localRotation = Quaternion.identity;

        // Wobbles up to 8 degrees either way. no_rotate is read here before it is cleared further
        // down.
        if(!no_rotate)
            transform.Rotate(new Vector3(0, 0, Mathf.Sin(t * 3) * 8));

        cpu_click = false;
        if (parent_grabber != null)
        {
            transform.SetAsFirstSibling();
            transform.position = parent_grabber.finger.transform.position;
            // The carried hand stays on the carrier's finger while any button is held or clicked.
            // On release it drops and reports cpu_click for this frame.
            if (parent_grabber.ClickHold() || parent_grabber.Click())
            {
            }
            else
            {
                parent_grabber = null;
                cpu_click = true;
            }
        }
        if (JoystickManager.PlayerIsCPU(playerNum))
        {
            // CPU hands centre the finger, use the CPU sprite and move to the front of the sibling
            // order, which draws them behind the other hands.
            finger.transform.localPosition = Vector3.zero;
            image.sprite = cpu_hand_spr;
            transform.SetAsFirstSibling();
            if (parent_grabber == null)
            {
                foreach (Hand h in allHands)
                {
                    if (h == null)
                        continue;
                    if (!h.isActiveAndEnabled)
                        continue;
                    if (h == this)
                        continue;
                    if (!col.OverlapPoint(h.finger.transform.position))
                        continue;

                    parent_highlighters.Add(h);
                        if (h.Click())
                        {
                            // A hand may carry only one CPU hand. If another hand already has h as
                            // its grabber, this hand stays put and the search ends.
                            bool busy = false;
                            foreach(Hand hh in allHands)
                            {
                                if(hh != null)
                                {
                                    if (hh != this)
                                    {
                                        if(hh.parent_grabber == h)
                                        {
                                            busy = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (busy)
                                break;


                            parent_grabber = h;
                            break;
                    }
                }
            }
            // CPU hands never take stick or mouse movement.
            return;
        }
        finger.transform.localPosition = finger_home_pos;
        image.sprite = reg_hand_spr;
        image.enabled = hide_because_mouse <= 0;
        Vector2 stick = Vector2.zero;

        // A player hand, player 0 included, stands still while the move-set guide reports that
        // player as current.
        if (playerNum >= 0 && MoveSetGuide.inst.CurrentPlayer() == playerNum)
            return;

        if (playerNum == -1)
        {
            // The shared −1 hand adds together the sticks of every human player from 1 to 4 and a
            // scaled mouse delta.
            for (int i = 1; i <= 4; i++)
            {
                if(!JoystickManager.PlayerIsCPU(i))
                    stick += Controls.LStick(i);
            }
            stick += new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * 0.1f;
        }
        else if (playerNum == -2)
        {
            stick = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")) * 0.1f;
        }
        else
            stick = Controls.LStick(playerNum);

        // no_rotate slows this frame's movement to 55% and is then cleared, so it must be set
        // again each frame to keep the effect.
        float mult = 1;
        if (no_rotate)
            mult = 0.55f;

        no_rotate = false;


        // Speed scales with screen width. A full stick at 60 fps on a screen 1920 wide moves 1920
        // × 0.35 / 60 ≈ 11.2 pixels, about 6.7 on keyboard.
        Vector3 movement = (Vector3)stick * Time.deltaTime * Screen.width * 0.35f;
        if (JoystickManager.GetPlayerJoystick(playerNum) is Joystick_Keyboard)
            movement *= 0.6f;

        transform.position += movement * mult;

        // A mouse-only hand starts with 5 units of hiding and appears once its total movement has
        // used them up.
        hide_because_mouse -= movement.magnitude;
        if (hide_because_mouse <= 0)
            image.enabled = true;

        Canvas c = transform.root.GetComponent<Canvas>();

        // Keeps the hand inside the pixel rectangle of the Canvas on its root and sets z to 0.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, c.pixelRect.xMin, c.pixelRect.xMax),
            Mathf.Clamp(transform.position.y, c.pixelRect.yMin, c.pixelRect.yMax), 0);
    }
}
