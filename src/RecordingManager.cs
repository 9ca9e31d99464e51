/*
 * Tracks screen recording state through the Everyplay plugin. Start assumes Ready, then the
 * ReadyForRecording callback settles on Ready or NotReady and refreshes RecordingUI. The public
 * methods drive Everyplay and update status to match.
 */
using UnityEngine;

public class RecordingManager : Singleton<RecordingManager> {

    public enum Status {
        NotReady,
        Ready,
        Recording,
        Paused
    }

    public Status status;

    // Use this for initialization
    void Start () {
        status = Status.Ready;
        Singleton<RecordingUI>.Inst.UpdateStatus();

        Everyplay.ReadyForRecording += OnReadyForRecording;

        Everyplay.SetDisableSingleCoreDevices(true);
	}

    private int iOSMajorVersion
    {
        get
        {
            int iOSVer = -1;
            string versionStr = SystemInfo.operatingSystem.Replace("iPhone OS ", string.Empty);
            // Only the first character left after removing the prefix is parsed as the major
            // number.
            int.TryParse(versionStr.Substring(0, 1), out iOSVer);
            return iOSVer;
        }
    }

    void OnReadyForRecording(bool enabled)
    {
        // Ready needs both the callback's flag and device support; any other case ends in
        // NotReady.
        if (enabled)
        {
            if (Everyplay.IsRecordingSupported())
            {
                Debug.Log("Android recording enabled");
                status = Status.Ready;
            }
            else
            {
                status = Status.NotReady;
            }
        }
        else
        {
            Debug.Log("recording ready triggered but enabled is false");
            status = Status.NotReady;
        }
        Singleton<RecordingUI>.Inst.UpdateStatus();
    }

    public void StartRecording()
    {
        Everyplay.StartRecording();
        status = Status.Recording;
    }

    public void StopRecording()
    {
        Everyplay.StopRecording();
        // The score metadata is set to 0 before the sharing dialog opens.
        Everyplay.SetMetadata("score", 0);
        Everyplay.ShowSharingModal();

        status = Status.Ready;
    }

    public void Pause()
    {
        // Pause acts only while recording and Resume only while paused, so status stays in step
        // with Everyplay.
        if (Everyplay.IsRecording())
        {
            Everyplay.PauseRecording();
            status = Status.Paused;
        }
    }

    public void Resume()
    {
        if (Everyplay.IsPaused())
        {
            Everyplay.ResumeRecording();
            status = Status.Recording;
        }
    }
}
