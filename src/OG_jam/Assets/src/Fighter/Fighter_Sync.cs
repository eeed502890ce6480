/*
 * A serializable snapshot of a fighter's rigidbody position and motion, current state, lockout
 * timer and damage. Get copies these values from a fighter, and Set writes them back.
 */
using UnityEngine;

[System.Serializable]
public class SyncFighter
{
    public Vector2 position;
    public Vector2 rig_velocity;
    public float rig_gravityScale;
    public Fighter.State state;
    public float lockout_timer;
    public float damage;

    public void Get(Fighter f)
    {
        position = f.Rig().position;
        rig_velocity = f.Rig().velocity;
        rig_gravityScale = f.Rig().gravityScale;
        state = f.currentState;
        lockout_timer = f.lockoutTimer;
        damage = f.damage;
    }
    public void Set(Fighter f)
    {
        // Set writes the transform rather than the rigidbody position. Assigning a Vector2 also
        // sets z to 0.
        f.transform.position = position;
        f.Rig().velocity = rig_velocity;
        f.Rig().gravityScale = rig_gravityScale;
        f.currentState = state;
        f.lockoutTimer = lockout_timer;
        f.damage = damage;
    }
}
