/*
 * Runs the pre-match selection screen. Each frame it counts connected player boxes and those with
 * a character chosen, and grows a press-start prompt once at least two have joined and every one
 * has chosen. A Start press from a selected player, or a right click, then copies the chosen names
 * into FFF.charNames and deactivates this object. It also cycles the stock and time settings,
 * which are kept in statics so they remain readable after this object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharSelect : MonoBehaviour
{

    public GameObject pressStart;
    public static CharSelect inst;

    string[] inputs = { "A", "B", "X", "Y", "Start" };

    /// <summary>
    /// Stays within min_stocks..max_stocks (1..8) and wraps back to 1 after 8.
    /// </summary>
    public static int stocks = 4;
    int min_stocks = 1;
    int max_stocks = 8;
    /// <summary>
    /// -1 is shown as "--"; otherwise it ranges 1..16 and wraps back to -1 after 16.
    /// </summary>
    public static int time = -1;
    int min_time = 1;
    int max_time = 16;

    public MenuButton stockButton;
    public MenuButton timeButton;
    public Text stockText;
    public Text timeText;

    // Start is called before the first frame update
    void Start()
    {
        MainCameraPivot.bgColor = Color.black;
        CharSelect.inst = this;
        // A zero y scale hides the prompt until Update lerps it open.
        pressStart.transform.localScale = new Vector3(1, 0, 1);
        FFF.WIN = false;
        
    }

    // Update is called once per frame
    void Update()
    {
        int joined = 0;
        int players = 0;
        bool start = false;
        // Indexed by playerNum, so player numbers must fall in 0..4; players without a selection
        // keep an empty entry.
        string[] charNames = new string[5];

        for (int i = 0; i < charNames.Length; i++)
        {
            charNames[i] = "";
        }

        foreach (PlayerSelectBox p in PlayerSelectBox.allPlayers)
        {
            if (p.Connected())
            {
                joined++;
                if (p.selected)
                {
                    players++;
                    charNames[p.playerNum] = p.charString;

                    // Only players who have already picked a character can trigger the start.
                    if (Controls.ButtonDown("Start", p.playerNum))
                    {
                        start = true;
                    }
                }
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            start = true;
        }

        // Example: with three boxes joined but two selected, players != joined, so the prompt
        // shrinks back and start is ignored.
        if (joined >= 2 && joined == players)
        {
            // Moves a fraction deltaTime*20 of the remaining gap each frame, about a third at 60
            // fps, giving an eased grow.
            pressStart.transform.localScale = Vector3.Lerp(pressStart.transform.localScale, new Vector3(1,1,1), Time.deltaTime * 20);
            if (start)
            {
                FFF.charNames = charNames;
                FTools.PlaySound("charge0", 0.4f);
                // Disabling the object stops Update, so the start is handled only once.
                gameObject.SetActive(false);
            }
        }
        else
        {
            pressStart.transform.localScale = Vector3.Lerp(pressStart.transform.localScale, new Vector3(1, 0, 1), Time.deltaTime * 20);
        }

        if (stockButton.click)
        {
            // Example: 8 becomes 9, which exceeds max_stocks, so it wraps to 1.
            stocks += 1;
            if (stocks > max_stocks)
            {
                stocks = min_stocks;
            }
        }
        if (timeButton.click)
        {
            if (time == -1)
            {
                time = min_time;
            }
            else
            {
                time += 1;
                if (time > max_time)
                {
                    time = -1;
                }
            }
        }
        if (time == -1)
        {
            timeText.text = "--";
        }
        else
        {
            timeText.text = (time) + ":00";
        }

        string stockstring = "";
        // One "X" per stock, so 3 stocks gives "XXX".
        for (int i = 0; i < stocks; i++)
        {
            stockstring += "X";
        }

        stockText.text = stockstring;
    }
}
