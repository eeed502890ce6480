/*
 * Loops a section of an AudioSource clip by rewinding from loop_end to loop_start each frame, and
 * registers every awakened player in a static list so Silence can stop all the active ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    private void Awake()
    {
        this.aud = base.GetComponent<AudioSource>();
        if (MusicPlayer.allPlayers == null)
        {
            MusicPlayer.allPlayers = new List<MusicPlayer>();
        }
        // Drops destroyed entries; the index advances only when nothing was removed, so adjacent
        // nulls aren't skipped.
        int i = 0;
        while (i < MusicPlayer.allPlayers.Count)
        {
            if (MusicPlayer.allPlayers[i] == null)
            {
                MusicPlayer.allPlayers.RemoveAt(i);
            }
            else
            {
                i++;
            }
        }
        MusicPlayer.allPlayers.Add(this);
    }

    public void Stop()
    {
        base.GetComponent<AudioSource>().Stop();
    }

    private void Update()
    {
        // The -1 defaults fail these checks, so looping stays off until both points are set.
        if (this.loop && this.loop_start >= 0f && this.loop_end > 0f && this.aud.isPlaying && this.aud.time >= this.loop_end)
        {
            // Subtracting the span keeps the overshoot: with start 10, end 30 and time 30.2,
            // playback resumes at 10.2.
            this.aud.time -= this.loop_end - this.loop_start;
        }
    }

    public static void Silence()
    {
        if (MusicPlayer.allPlayers == null)
        {
            return;
        }
        foreach (MusicPlayer musicPlayer in MusicPlayer.allPlayers)
        {
            if (musicPlayer != null && musicPlayer.isActiveAndEnabled)
            {
                musicPlayer.Stop();
            }
        }
    }

    public float loop_start = -1f;

    public float loop_end = -1f;

    public bool loop = true;

    public static List<MusicPlayer> allPlayers;

    private AudioSource aud;
}
