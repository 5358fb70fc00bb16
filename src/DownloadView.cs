/*
 * Runs a song download popup. It shows progress as a bar and a whole-number percentage and passes
 * the download button to MenuScene. On close it calls StopDownLoadAction if one is set, then
 * resets.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DownloadView : MonoBehaviour
{
    public GameObject bg;
    public Text percentText;
    public Image processBar;
    public Text title;
    public Text downloadFailText;
    public Button downloadBtn;
    public Button closeBtn;
    public Action StopDownLoadAction;
    public Text songNameText;
    public Text songAutherText;

    public void OnDownLoadButton()
    {
        MenuScene.instance.OnButtonDownload();
    }

    public void DownloadPercent(float _percent)
    {
        // Progress comes in as a 0 to 1 fraction, and the int cast truncates, so 0.456 shows
        // "45%".
        percentText.text = ((int) (_percent * 100)) + "%";
        processBar.fillAmount = _percent;
    }

    public void Reset()
    {
        percentText.text = "0%";
        DownloadPercent(0);
        // After a reset the download button is disabled and the close button is enabled.
        downloadBtn.interactable = false;
        closeBtn.interactable = true;
    }

    public void OnClosePopup()
    {
        StopDownLoadAction?.Invoke();
        
        Reset();
    }
}
