/*
 * Plays a lowered-pitch sound and loads the title scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuitToTitleButton : MonoBehaviour
{
    public void Quit()
    {
        FTools.PlaySound("go1", 0.4f).pitch = 0.6f;
        LoadingScreen.LoadScene("Title");
    }
}
