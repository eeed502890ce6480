/*
 * Marks one selectable stage and registers it in the static allStages list that StageSelect scans.
 * StageSelect sets highlighting each frame, and this script shows it and then clears the flag. The
 * box starts at a tenth of its scale and grows toward full size while the finger is within
 * distanceToShow.
 */
using System.Collections.Generic;
using UnityEngine;

public class StageSelectBox : MonoBehaviour
{
    public static List<StageSelectBox> allStages;
    public string stageName = "Main";
    public string displayName = "South Atlantic";

    float distanceToShow = 40000;

    public GameObject highlight;

    BoxCollider2D col;

    public BoxCollider2D Col()
    {
        return col;
    }

    Vector3 basescale;
    Vector3 microscale;

    public bool highlighting;
    public float selectTimer;
    void Awake()
    {
        basescale = transform.localScale;
        microscale = basescale * 0.1f;
        transform.localScale = microscale;
        highlight = transform.Find("Highlight").gameObject;

        // Every box's Awake creates a fresh list, so each box adds itself in Start, after the
        // scene's Awake calls, which keeps earlier boxes from being wiped.
        allStages = new List<StageSelectBox>();
        col = GetComponent<BoxCollider2D>();
    }

    // Start is called before the first frame update
    void Start()
    {
        allStages.Add(this);
    }

    // Update is called once per frame
    void Update()
    {
        highlight.SetActive(highlighting);
        highlighting = false;
        if(selectTimer > 0)
        {
            // Flips every 1/12 second, which makes the highlight blink while selectTimer runs
            // down.
            if(Mathf.FloorToInt(selectTimer * 12) % 2 == 0)
            {
                highlight.SetActive(true);
            }
            selectTimer -= Time.deltaTime;
        }
        if(Vector2.Distance(StageSelect.inst.finger.transform.position, transform.position) > distanceToShow)
        {
            transform.localScale = Vector3.Lerp(transform.localScale, microscale, Time.deltaTime * 12);
        }
        else
        {
            transform.localScale = Vector3.Lerp(transform.localScale, basescale, Time.deltaTime * 12);
        }
    }
}
