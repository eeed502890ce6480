/*
 * Works alongside a MenuButton. DoHelp either opens the controls guide for the player of the first
 * clicking hand, or toggles the help flag on every clicking hand.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HelpButton : MonoBehaviour
{
    MenuButton mb;
    public bool help_controls = false;

    void Awake()
    {
        mb = GetComponent<MenuButton>();
    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void DoHelp()
    {
        if (help_controls)
        {
            // Only the first clicking hand's player is used.
            MoveSetGuide.inst.Do("controls", mb.clicking[0].playerNum);
            return;
        }
        foreach (Hand h in mb.clicking)
        {
            Debug.Log("HELPPING");
            h.help = !h.help;
        }
    }
}
