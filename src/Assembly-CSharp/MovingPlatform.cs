/*
 * Swings the object side to side around its starting local position on a sine wave each physics
 * step, and exposes the resulting velocity for other code to read.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    private void Awake()
    {
        this.home = base.transform.localPosition;
    }

    protected virtual void DoFixedUpdate()
    {
        // The offset is sin(time·speed)·width/2, so the default width of 10 swings x from −5 to
        // +5.
        Vector3 target = this.home + new Vector3(Mathf.Sin(Time.timeSinceLevelLoad * this.speed) * this.width / 2f, 0f, 0f);
        // Velocity is measured before the move, from the displacement over one fixed step.
        this.velocity = (target - base.transform.localPosition) / Time.fixedDeltaTime;
        base.transform.localPosition = target;
    }

    private void FixedUpdate()
    {
        this.DoFixedUpdate();
    }

    public float width = 10f;

    public float speed = 1f;

    private Vector3 home;

    [HideInInspector]
    public Vector2 velocity;
}
