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

    protected IEnumerator Note(string s, Vector2 stick, int o)
    {
        this.rig.velocity = Vector2.zero;
        yield return 1;
        while (Controls.ButtonHold(s, this.player))
        {
            yield return 1;
        }
        int semitones = this.Tone(stick) + o;
        double semitone = 1.0594630943592799;
        double num = 1.0;
        for (int i = 0; i < semitones; i++)
        {
            num *= semitone;
        }
        AudioSource audioSource = FTools.PlaySound("tone2", 0.4f);
        audioSource.pitch = (float)num;
        yield break;
    }

    private int Tone(Vector2 stick)
    {
        if (stick.magnitude < 0.1f)
        {
            return 0;
        }
        float num = Vector2.Angle(Vector2.up, stick.normalized);
        if (stick.x < 0f)
        {
            num = 360f - num;
        }
        int num2 = Mathf.RoundToInt(num / 45f);
        if (num2 >= 8)
        {
            num2 -= 8;
        }
        return num2;
    }
}
