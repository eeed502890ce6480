/*
 * Draws the typed line and recent log lines into the attached Text while input mode, toggled by
 * backquote and escape, is on.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class FFFConsole : MonoBehaviour
{
	List<string> logs = new List<string>();
	List<float> timers = new List<float>();
	public static FFFConsole inst;
	Text text;
	bool typing;
     string typed = "";

    void Awake()
    {
		text = GetComponent<Text>();
        inst = this;
    }

    public static bool Active()
    {
        return inst != null && inst.typing;
    }

    void Update()
    {
		for (int i = 0; i < timers.Count; i++) {
			timers[i] -= Time.deltaTime;
		}

		string display = "";
		for (int i = 0; i < logs.Count; i++) {
			if (timers[i] > 0) {
				display = display + logs[i] + "\n";
			}
		}
		text.text = display;

		// Outside input mode the text is blanked, so the log lines built above stay hidden.
		if (typing == false) {
			text.text = "";
			if (Input.GetKeyDown("`")) {
				typing = true;
			}
		} else {
			string to_show = typed;
			// The cursor blinks because the sine of time times ten is negative for half of each
			// period of about 0.63 seconds.
			if (Mathf.Sin(Time.timeSinceLevelLoad * 10) < 0) {
				to_show += "_";
			}
			text.text = to_show + "\n" + text.text;;
			typed += Input.inputString;
			if (Input.GetKeyDown("escape")) {
				typing = false;
			}
		}
    }

	public void Log(string s) {
		logs.Add(s);
		// The two lists share indices, and each line shows for five seconds.
		timers.Add(5f);
	}  
}
