// Stand-in for the Everyplay recording SDK: ready to record as soon as someone listens, records,
// pauses, resumes and stops; the sharing modal prints that it would open. Nothing is captured.
using UnityEngine;

public static class Everyplay
{
    public delegate void ReadyForRecordingDelegate(bool enabled);

    static ReadyForRecordingDelegate readyForRecording;
    static bool recording, paused;

    /// <summary>Recording is possible at once, so a new listener is told so straight away.</summary>
    public static event ReadyForRecordingDelegate ReadyForRecording
    {
        add { readyForRecording += value; value(IsRecordingSupported()); }
        remove { readyForRecording -= value; }
    }

    public static bool IsRecordingSupported() { return true; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }
    public static void SetDisableSingleCoreDevices(bool disable) { }

    public static void StartRecording() { recording = true; paused = false; Debug.Log("[Everyplay] recording"); }
    public static void StopRecording() { recording = paused = false; Debug.Log("[Everyplay] recording stopped"); }
    public static void PauseRecording() { if (recording) paused = true; }
    public static void ResumeRecording() { paused = false; }

    public static void SetMetadata(string key, object val) { Debug.Log("[Everyplay] metadata " + key + " = " + val); }
    public static void ShowSharingModal() { Debug.Log("[Everyplay] sharing modal"); }
}
