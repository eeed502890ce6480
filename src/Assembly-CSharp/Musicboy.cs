/*
 * Plays a pitched tone on X, Y or B. The stick direction picks one of eight steps, and each button
 * adds its own base of 0, 8 or 16 semitones, giving a 24-note range.
 */
using System.Collections;
using UnityEngine;

public class Musicboy : MoveSet
{
    protected override void Init()
    {
        this.X_overrideMovement = true;
    }

    protected override void ChildUpdate()
    {
        this.StandardAnimationUpdate("");
    }

    protected override IEnumerator X(Vector2 stick)
    {
        return this.Note("X", stick, 0);
    }

    protected override IEnumerator Y(Vector2 stick)
    {
        return this.Note("Y", stick, 8);
    }

    protected override IEnumerator B(Vector2 stick)
    {
        return this.Note("B", stick, 16);
    }

    protected IEnumerator Note(string button, Vector2 stick, int offset)
    {
        this.rig.velocity = Vector2.zero;
        // Skips a frame and then waits for release, so the note sounds on release using the stick
        // passed in at press time.
        yield return 1;
        while (Controls.ButtonHold(button, this.player))
        {
            yield return 1;
        }
        int semitones = this.Tone(stick) + offset;
        // Multiplying by 2^(1/12) once per semitone gives equal-tempered pitches. For example, Y
        // with the stick pushed right gives 2 + 8 = 10 semitones, a pitch of about 1.78.
        double semitone = 1.0594630943592799;
        double pitch = 1.0;
        for (int i = 0; i < semitones; i++)
        {
            pitch *= semitone;
        }
        AudioSource audioSource = FTools.PlaySound("tone2", 0.4f);
        audioSource.pitch = (float)pitch;
        yield break;
    }

    private int Tone(Vector2 stick)
    {
        if (stick.magnitude < 0.1f)
        {
            return 0;
        }
        // The angle is measured from up, with the left side mirrored into 180–360, so up is 0,
        // right is 2, down is 4 and left is 6. Angles of 337.5° or more round to 8 and wrap to 0.
        float angle = Vector2.Angle(Vector2.up, stick.normalized);
        if (stick.x < 0f)
        {
            angle = 360f - angle;
        }
        int tone = Mathf.RoundToInt(angle / 45f);
        if (tone >= 8)
        {
            tone -= 8;
        }
        return tone;
    }
}
