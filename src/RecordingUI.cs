/*
 * Singleton recording overlay that mirrors RecordingManager. UpdateStatus maps its status to the
 * rec label, the dot and the toggle. The toggle starts recording when turned on, and the game
 * start/end hooks hide the overlay or stop the recording.
 */
using UnityEngine;
using UnityEngine.UI;

public class RecordingUI : Singleton<RecordingUI> {

    [SerializeField]
    private Transform recTransform;
    [SerializeField]
    private Transform dotTransform;
    [SerializeField]
    private Toggle toggle;

    public void UpdateStatus()
    {
        // Ready re-arms the toggle; if OnToggleValueChanged is wired to it, setting isOn false
        // re-fires it, and the off state is ignored.
        if (Singleton<RecordingManager>.Inst.status == RecordingManager.Status.Ready)
        {
            ShowRec();
            HidePoint();

            toggle.interactable = true;
            toggle.isOn = false;
        }
        else if (Singleton<RecordingManager>.Inst.status == RecordingManager.Status.Recording)
        {
            HideRec();
            ShowPoint();
        }
        else
        {
            HideRec();
            HidePoint();
        }

        // Moves the overlay to the end of its sibling list so it draws above them.
        transform.SetAsLastSibling();
    }

    public void OnToggleValueChanged(bool value)
    {
        // Reads toggle.isOn rather than value, and only turning on acts. The toggle then stays
        // locked until OnGameSessionEnd or a Ready status re-enables it.
        if (toggle.isOn)
        {
            toggle.interactable = false;
            HideRec();
            ShowPoint();

            Singleton<RecordingManager>.Inst.StartRecording();
        }
    }

    public void OnGameSessionStart()
    {
        if (Singleton<RecordingManager>.Inst.status != RecordingManager.Status.Recording)
        {
            HideRec();
            HidePoint();
        }
    }

    public void OnGameSessionEnd()
    {
        if (Singleton<RecordingManager>.Inst.status == RecordingManager.Status.Recording)
        {
            Singleton<RecordingManager>.Inst.StopRecording();
            HidePoint();
            toggle.interactable = true;
            toggle.isOn = false;
        }
    }

    void ShowRec()
    {
        recTransform.gameObject.SetActive(true);
    }

    void HideRec()
    {
        recTransform.gameObject.SetActive(false);
    }

    void ShowPoint()
    {
        dotTransform.gameObject.SetActive(true);
    }

    void HidePoint()
    {
        dotTransform.gameObject.SetActive(false);
    }
}
