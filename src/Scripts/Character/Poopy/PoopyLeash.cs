/*
 * When this fighter's player presses Y, tethers a DistanceJoint2D to the first other fighter in
 * Fighter.ALL_FIGHTERS. The joint stays enabled for as long as a target is held.
 */
using UnityEngine;

public class PoopyLeash : MonoBehaviour
{


    Poopy parent;
    Fighter fighter;

    Fighter attachedTo;

    public DistanceJoint2D connection;

    // Use this for initialization
    void Awake()
    {
        // Expects the Poopy component two levels up, on the same object as the Fighter.
        parent = transform.parent.parent.GetComponent<Poopy>();
        fighter = parent.GetComponent<Fighter>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Controls.ButtonDown("Y", fighter.player))
        {
            for (int i=0; i< Fighter.ALL_FIGHTERS.Count; i++)
            {
                if(Fighter.ALL_FIGHTERS[i] != fighter)
                {
                    AttachTo(Fighter.ALL_FIGHTERS[i]);
                    break;
                }
            }

        }
        
        connection.enabled = attachedTo != null;
    }

    void AttachTo(Fighter f)
    {
        attachedTo = f;
        connection.connectedBody = f.Rig();
        connection.enabled = true;
    }
}
