/*
 * Movement tuning for one fighter, serialized so it can be edited; all values are plain fields
 * except the aerial dash, which is the ground dash times a hidden multiplier.
 */
using UnityEngine;

[System.Serializable]
public class MoveStats
{
    public float floatTime = 0;
    public float float_upDown = 0;
    /// <summary>
    /// With dash 22 and multiplier 0.9 this reads 19.8; setting it stores value / dash, so the
    /// aerial dash follows later dash changes.
    /// </summary>
    public float aerialDash { get { return dash * aerialDash_multiplier; } set { aerialDash_multiplier = value / dash; } }
    float aerialDash_multiplier = 0.9f;

    public float dash = 22;
    public float dash_acceleration = 25;

    public float shieldDrain = 0.15f;
    public float shieldHealth = 45;

    public float jump = 28;
    public float jumpHold = 0.12f;

    public float maxFallSpeed = 20;
    public float fastFallSpeed = 30;

    public float midair_jump_multiplier = 1;
    public float gravity = 1;

    public bool canFastFall = true;

    public float throw_multiplier = 1;
    public float hurt_multiplier = 1;
}
