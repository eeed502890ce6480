/*
 * Keeps a Moments Recorder capturing all the time, hands the capture off for encoding on Save, and
 * starts recording again once the file is written. The recorder callbacks move the flags from
 * processing to saving to idle, and a coroutine polls those flags every frame. When both flags are
 * clear it plays two sounds. inst points at whichever instance woke last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Moments;

public class GifRecorder : MonoBehaviour
{
    public static GifRecorder inst;
    void Awake()
    {
        inst = this;
    }
    Recorder m_Recorder;
    float m_Progress = 0;
    bool m_IsSaving;
    bool m_Processing;
    string m_LastFile = "";

    void Start()
    {
        m_Recorder = GetComponent<Recorder>();
        m_Recorder.Record();
        m_Recorder.OnPreProcessingDone = OnProcessingDone;
        m_Recorder.OnFileSaveProgress = OnFileSaveProgress;
        m_Recorder.OnFileSaved = OnFileSaved;
    }
    void OnProcessingDone()
    {
        m_Processing = false;
        m_IsSaving = true;
    }

    void OnFileSaveProgress(int id, float percent)
    {
        // The value is multiplied by 100, so a reported 0.5 is stored as 50.
        m_Progress = percent * 100;
    }

    void OnFileSaved(int id, string filepath)
    {
        m_LastFile = filepath;
        m_IsSaving = false;
        m_Recorder.Record();
    }

    private void OnDestroy()
    {
    }

    public void Save()
    {
        m_Recorder.Save();
        m_Progress = 0;
        // Setting this flag before the coroutine starts matters because the loop checks its
        // condition before its first yield. With both flags false, the sounds would play at once.
        m_Processing = true;
        StartCoroutine(PingMeWhenDone());
    }

    IEnumerator PingMeWhenDone()
    {
        while(m_IsSaving || m_Processing)
            yield return 1;

        FTools.PlaySound("pulse1", 0.4f);
        FTools.PlaySound("pulse", 0.4f);
    }

}
