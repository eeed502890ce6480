/*
 * Resets the joystick mapping whenever this object wakes, unless DONTRESET was set beforehand; in
 * that case one reset is skipped and the flag clears itself.
 */
using UnityEngine;

public class ResetControllers : MonoBehaviour
{
    public int[] controllers = new int[] { -1, -1, -1, -1, -1 };
    public static bool DONTRESET;

    private void Awake()
    {
        if (DONTRESET)
        {
            DONTRESET = false;
        }
        else
        {
            JoystickManager.Reset();
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void ResetScreen()
    {
        DONTRESET = false;
        LoadingScreen.LoadScene("CharacterSelect");
    }
}
