/*
 * Shows a two-step winner banner on a UI Text, and blanks it every frame while CharSelect.inst is
 * set or FFF.WIN is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WinnerText : MonoBehaviour {
    public static WinnerText inst;

    private Text text;

    private void Awake() {
        text = GetComponent<Text>();
        inst = this;
    }
    private void Update() {
        if (CharSelect.inst != null || !FFF.WIN) {
            text.text = "";
        }
    }




    /// <summary>
    /// Run as a coroutine; the winner's name appears on a second line one second after WINNER.
    /// </summary>
    public IEnumerator DoWin(string winner) {
        text.text = "WINNER";

        yield return new WaitForSeconds(1);
        text.text += "\n" + winner;
    }
}
