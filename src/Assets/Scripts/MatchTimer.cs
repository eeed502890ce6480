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
			int seconds = time_int / 60;
			int frames = time_int - seconds * 60;
			int ms = Mathf.FloorToInt((FFF.match_timer - time_int)*100);
			text.text = seconds.ToString("00") + ":" + frames.ToString("00") + ":" + ms.ToString("00");
		}
        else
        {
			text.text = "";
        }
	}
}
