/*
 * Starts loading the title scene, then quits the application once loading ends or half a second
 * passes, whichever comes first; presses during a load are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuitGameButton : MonoBehaviour
{
    public void QuitGame()
    {
        if(LoadingScreen.StillLoading())
        {
            return;
        }
        LoadingScreen.LoadScene("Title");
        StartCoroutine(Rtn());
    }

    IEnumerator Rtn()
    {
        float t = 0.5f;
        while(t > 0 && LoadingScreen.StillLoading())
        {
            t -= Time.deltaTime;
            yield return 1;
        }
        Application.Quit();
    }
}
