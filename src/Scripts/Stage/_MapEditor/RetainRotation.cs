/*
 * Pins the object's world rotation in LateUpdate, also in the editor, to its rotation at Awake, or
 * to given_rotation when use_given_rotation is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RetainRotation : MonoBehaviour
{
    public bool apply = true;

    private Quaternion rotation;
    void Awake()
    {
        rotation = transform.rotation;
    }

    public bool use_given_rotation;
    public Quaternion given_rotation;
    // Update is called once per frame
    void LateUpdate()
    {
        if (apply)
        {
            if(use_given_rotation)
            {
                rotation = given_rotation;
            }
            transform.rotation = rotation;
        }
    }
}
