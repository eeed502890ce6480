/*
 * Shows a per-slot button in the local multiplayer menu that lets a slot be filled by a CPU player
 * or, if it already holds one, cycles through the CPU types. Each frame it looks up the joystick
 * for `player`. An empty slot shows "CPU" only when it is the next one to fill, and clicking it
 * adds a CPU of the first listed type. A CPU slot shows its type name, and clicking moves to the
 * next entry in `types`. A slot with a human player, or an empty slot further down, hides
 * `holder`.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class CPUSwitch : MonoBehaviour
{
	// Player number that controls this.
    public int player = 1;
    
    // The object holding an image and text
    public GameObject holder;

    // Types of CPUs available to play as a Button controlling this.
    public List<string> types;


    public MenuButton mainbtn;
    private Text mainbtntext;

    void Awake()
    {
        // Cached once; `mainbtn` must be assigned before Awake runs.
        mainbtntext = mainbtn.GetComponent<Text>();
    }
    // Update is called once per frame
    void Update()
    {
        Joystick thisjoy = JoystickManager.GetPlayerJoystick(player);
        if (thisjoy == null)
        {
        	// Only the first free slot offers a CPU: with two players joined, slot 3 passes (2 ==
        	// 3 - 1) while slot 4 stays hidden.
        	if (JoystickManager.NumPlayers() == player - 1)
            {
            	mainbtntext.text = "CPU";
                holder.SetActive(true);
                if (mainbtn.click)
                {
                    JoystickManager.AddCPU(types[0]);
                }
                // The label fades toward full opacity while anything overlaps the button and
                // toward half otherwise, at 4 alpha per second.
                float alpha = 0.5f;
                if (mainbtn.overlapping.Count > 0)
                {
                    alpha = 1f;
                }
                FTools.MoveAlphaToward(mainbtntext, alpha, Time.deltaTime * 4f);
            }
            else
            {
                holder.SetActive(false);
            }
        }
        else
        {
        	if (thisjoy is Joystick_CPU)
            {
            	Joystick_CPU cpujoy = (Joystick_CPU)thisjoy;
            	// Stays -1 when the CPU's type is not in the list, so a click selects index 0.
            	int type_index = -1;
	            if (types.Contains(cpujoy.cpu_type))
	            {
	                type_index = types.IndexOf(cpujoy.cpu_type);
	            }

	            mainbtntext.text = cpujoy.cpu_type;

	            holder.SetActive(true);
	            if (mainbtn.click)
	            {
	                type_index += 1;
	                // Wraps around: with three types, index 2 + 1 = 3 becomes 0.
	                if (type_index >= types.Count)
	                {
	                    type_index -= types.Count;
	                }
	                mainbtntext.text = types[type_index];
	                cpujoy.cpu_type = types[type_index];
	            }
	            float alpha = 0.5f;
	            if (mainbtn.overlapping.Count > 0)
	            {
	                alpha = 1f;
	            }
	            FTools.MoveAlphaToward(mainbtntext, alpha, Time.deltaTime * 4f);
            }
            else
            {
            	holder.SetActive(false);
            }
        }
    }
}
