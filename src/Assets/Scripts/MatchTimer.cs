/*
 * Shows FFF.match_timer as minutes, seconds and hundredths, or nothing when the timer is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchTimer : MonoBehaviour
{
	Text text;
    private void Awake()
    {
		text = GetComponent<Text>();
    }
    void Start()
    {

    }

    void Update()
    {
		if (FFF.use_timer)
		{
			int time_int = Mathf.FloorToInt(FFF.match_timer);
			int minutes = time_int / 60;
			int seconds = time_int - minutes * 60;
			// For 75.5 s this yields 01:15:50.
			int hundredths = Mathf.FloorToInt((FFF.match_timer - time_int)*100);
			text.text = minutes.ToString("00") + ":" + seconds.ToString("00") + ":" + hundredths.ToString("00");
		}
        else
        {
			text.text = "";
        }
	}
}
