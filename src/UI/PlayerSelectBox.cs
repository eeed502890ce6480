/*
 * Drives one player's panel on a character select screen. Each LateUpdate checks whether the
 * player's joystick slot is active and switches between the connected and unconnected visuals. A
 * human player's hand cursor can hover and confirm a character; a CPU player picks one on its
 * first connected frame. The box keeps the chosen name, font and a portrait that slides in from
 * off-screen, and every box registers itself in a shared static list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;

public class PlayerSelectBox : MonoBehaviour
{
    public bool selected;
    public int playerNum = 1;

    public Text charNameText;
    public GameObject connectedObject;
    public GameObject unconnectedObject;
    public Image charImage;

    public Text pText1, pText2;

    public GameObject finger;

    public string charString = "";
    string prevString = "";
    Font charFont;

    /// <summary>
    /// Each box's Awake replaces this list, so it only holds boxes whose Start runs after the last
    /// Awake.
    /// </summary>
    public static List<PlayerSelectBox> allPlayers;

    public bool Connected()
    {
        return JoystickManager.PlayerActive(playerNum);
    }
    void Awake()
    {
        allPlayers = new List<PlayerSelectBox>();
    }

    void Start()
    {
        if(playerNum == 1)
            FTools.PlaySound("Voice/ChooseChar", 0.6f);
        allPlayers.Add(this);

        connectedObject.SetActive(false);
        pText1.text = "P" + playerNum;
        pText2.text = pText1.text;
        charImage.GetComponent<Image>().sprite = null;
        charImage.GetComponent<Image>().enabled = false;

        // The layout position becomes the slide target, and the portrait is parked one screen
        // width to the right so it can slide in.
        desiredImagePos = charImage.transform.localPosition;
        charImage.transform.localPosition = new Vector3(Screen.width, 0, 0);
    }

    Vector2 desiredImagePos;
    Vector2 nou_desired;
    bool prevConnected;

    bool nosound;
    void LateUpdate()
    {
        bool con = Connected();

        if (!con)
        {
            // Clearing this means a CPU that disconnects and reconnects picks a character again.
            prevConnected = false;
            connectedObject.SetActive(false);
            unconnectedObject.SetActive(true);
            return;
        }
        else
        {

            connectedObject.SetActive(true);
            unconnectedObject.SetActive(false);
        }
        // The finger's parent is the hand. If the hand still sits two levels under this box, it
        // moves to the sibling "HandParent" and is drawn after its new siblings.
        Hand h = finger.transform.parent.GetComponent<Hand>();
        h.playerNum = playerNum;
        if(h.transform.parent.parent == transform)
        {
            h.transform.parent = transform.parent.Find("HandParent");
            h.transform.SetAsLastSibling();
        }
        charImage.GetComponent<Image>().enabled = Connected();

        if (!selected)
        {
            CharSelectBox cur = null;

            // prevConnected is false only on the first connected frame, so a CPU picks exactly
            // then and a human starts hovering on the next frame.
            if (!prevConnected)
            {
                prevConnected = true;
                if (JoystickManager.PlayerIsCPU(playerNum))
                {
                    // Adding the player number keeps CPUs seeded in the same millisecond from
                    // drawing the same character.
                    UnityEngine.Random.InitState(DateTime.Now.Millisecond + playerNum);
                    charImage.transform.localPosition = new Vector3(Screen.width, 0, 0);
                    CharSelectBox csb = CharSelectBox.allChars[UnityEngine.Random.Range(0, CharSelectBox.allChars.Count)];
                    // A non-empty entry at index playerNum overrides the random pick by a
                    // case-insensitive name match. For example, player 2 needs at least three
                    // entries. A match also sets nosound, which silences the next confirm.
                    if (FFF.charNames != null)
                    {
                        if (FFF.charNames.Length > playerNum)
                        {
                            string s = FFF.charNames[playerNum];
                            Debug.Log("Char names " + FFF.charNames + FFF.charNames.Length);
                            Debug.Log(s);
                            if (s != "")
                            {
                                for (int i = 0; i < CharSelectBox.allChars.Count; i++)
                                {
                                    if (CharSelectBox.allChars[i].charName.ToLower().Equals(s.ToLower()))
                                    {
                                        Debug.Log("FOUND");
                                        csb = CharSelectBox.allChars[i];
                                        nosound = true;
                                        break;
                                    }
                                }
                            }
                        }

                    }

                    nou_desired = csb.charSprite.transform.localPosition;
                    desiredImagePos = nou_desired;
                    h.transform.position = csb.transform.position;
                    // cpu_click makes the confirm block below run as if A were pressed, and it
                    // skips the clickedTwice check.
                    h.cpu_click = true;
                    charString = csb.charName;
                    charFont = csb.font;
                    cur = csb;
                }
            }
            else
            {
                finger.transform.parent.gameObject.SetActive(true);
                Vector3 pos = finger.transform.position;
                // The name is cleared every frame, so when the finger is over no character box the
                // name and portrait go away.
                charString = "";
                foreach (CharSelectBox c in CharSelectBox.allChars)
                {
                    if (c.Col().OverlapPoint(pos))
                    {
                        c.highlighting = true;
                        charString = c.charName;
                        charFont = c.font;
                        nou_desired = c.charSprite.transform.localPosition;
                        desiredImagePos = nou_desired;
                        cur = c;
                        break;
                    }
                }
            }
            // The hand's label shows "?" in help mode, otherwise "CP" or "P" plus the player
            // number.
            Text t = h.transform.Find("Text").GetComponent<Text>();

            if (h.help)
            {
                t.text = "?";
            }
            else if (JoystickManager.PlayerIsCPU(playerNum))
            {
                t.text = "CP" + playerNum;
            }
            else
            {
                t.text = "P" + playerNum;
            }

            if (Controls.ButtonDown("A", playerNum) || (h.cpu_click))
            {
                if (charString != "" && charString.Length > 0)
                {
                    // The confirm is ignored when any hand lists this hand among its
                    // parent_highlighters.
                    bool clickedTwice = false;
                    if (!h.cpu_click)
                    {
                        foreach (Hand ha in Hand.allHands)
                        {
                            if (ha.parent_highlighters.Contains(h))
                            {
                                clickedTwice = true;
                                break;
                            }
                        }
                    }

                    if (!clickedTwice)
                    {
                        if (h.help)
                        {
                            // In help mode, A opens the move set guide for the hovered character
                            // instead of selecting it.
                            MoveSetGuide.inst.Do(charString.ToLower(), playerNum);
                        }
                        else
                        {
                            if (!nosound)
                            {
                                FunkLineEffect.inst.Pulse();
                                FTools.PlaySound("Voice/" + charString, 0.6f);
                            }
                            else
                            {
                                // The flag is used up by one confirm, so later confirms play the
                                // voice line again.
                                nosound = false;
                            }
                            if (cur != null)
                            {
                                cur.selectTimer = 0.7f;
                            }
                            selected = true;
                            desiredImagePos = nou_desired;
                        }
                    }
                }
            }


            if (h.help)
            {
                if (Controls.ButtonDown("B", playerNum) || Controls.ButtonDown("X", playerNum))
                {
                    // Help mode ends on B or X only while the move set guide is not active.
                    if (!MoveSetGuide.inst.Active())
                    {
                        h.help = false;
                    }
                }
            }
        }
        else
        {
            // After a selection a human's hand is hidden, while a CPU's hand stays visible.
            if (!JoystickManager.PlayerIsCPU(playerNum))
                finger.transform.parent.gameObject.SetActive(false);
            else
                finger.transform.parent.gameObject.SetActive(true);

            // B, X, or the hand being grabbed by another (parent_grabber set) cancels the
            // selection and shows the hand again.
            if ((Controls.ButtonDown("B", playerNum) || Controls.ButtonDown("X", playerNum)) || (h.parent_grabber != null))
            {
                finger.transform.parent.gameObject.SetActive(true);
                selected = false;
            }
        }

        if (charString != prevString)
        {
            prevString = charString;
            // On a name change the portrait jumps off-screen before sliding to its new target. An
            // empty name keeps the old sprite, which then slides away.
            charImage.transform.localPosition = new Vector3(Screen.width, 0, 0);
            if (charString.Length > 0 && charString != "")
            {
                charImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("Characters/" + charString.ToLower());
            }
        }

        if (charString != "" && charString.Length > 0)
        {
            // The lerp factor is deltaTime times 36, so at 60 fps each frame covers 0.6 of the
            // remaining distance.
            charImage.transform.localPosition = Vector3.Lerp(charImage.transform.localPosition, desiredImagePos, Time.deltaTime * 36);
        }
        else
        {
            charImage.transform.localPosition = Vector3.Lerp(charImage.transform.localPosition, 
                new Vector3(Screen.width, 0, 0), Time.deltaTime * 36);
        }

        charNameText.text = charString;
        // The font is assigned only when it differs and is never cleared, so an empty name keeps
        // the last character's font.
        if (charFont != null)
        {
            if (charNameText.font != charFont)
            {
                charNameText.font = charFont;
            }
        }

        // The name shows at half opacity while it is only hovered and at full opacity once
        // selected.
        if (!selected)
        {
            charNameText.color = new Color(1, 1, 1, 0.5f);
        }
        else
        {
            charNameText.color = new Color(1, 1, 1, 1);
        }
    }
}
