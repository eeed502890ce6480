/*
 * Drives the stage-select panel whenever the character-select object is inactive. It slides the
 * panel toward the origin, shows the pointer, and each frame highlights the first StageSelectBox
 * whose collider contains the finger position. Pressing A or clicking on that box starts the fight
 * and loads its stage, while B from players 1 to 4 reopens character select.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelect : MonoBehaviour
{
    public GameObject finger;
    public GameObject hand;

    public Text highlightText;

    public static StageSelect inst;

    private void Awake()
    {
        // Static handle that StageSelectBox reads each frame to find the finger.
        inst = this;
    }

    Vector3 home;
    void Start()
    {
        // Remembered so the panel can slide back here while character select is open.
        home = transform.localPosition;
    }

    void Update()
    {
        if (CharSelect.inst.gameObject.activeSelf)
        {
            finger.transform.parent.gameObject.SetActive(false);
            hand.SetActive(false);
            transform.localPosition = Vector3.Lerp(transform.localPosition,
                        home, Time.deltaTime * 12);
        }
        else
        {
            finger.transform.parent.gameObject.SetActive(true);
            hand.SetActive(true);

            if(Controls.ButtonDown("B", 1) || Controls.ButtonDown("B", 2) || Controls.ButtonDown("B", 3) || Controls.ButtonDown("B", 4))
            {
                CharSelect.inst.gameObject.SetActive(true);
            }

            transform.localPosition = Vector3.Lerp(transform.localPosition,
                        Vector3.zero, Time.deltaTime * 12);

            highlightText.text = "";

            foreach(StageSelectBox box in StageSelectBox.allStages)
            {
                if(box.GetComponent<BoxCollider2D>().OverlapPoint(finger.transform.position))
                {
                    box.highlighting = true;
                    highlightText.text = box.displayName;
                    if(Controls.ButtonDownAny("A") || Input.GetMouseButtonDown(0))
                    {
                        FFF.FIGHT = true;
                        LoadingScreen.LoadScene(box.stageName);
                        FTools.PlaySound("go1", 0.4f);
                        FTools.PlaySound("charge0", 0.4f);
                    }
                    // Stops at the first overlapping box, so only one box is highlighted.
                    break;
                }
            }
        }
    }
}
