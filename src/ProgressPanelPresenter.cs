/*
 * Shows the name and fill of ongoing work and hides itself one second after the last progress
 * update, since each OnProgressChange reactivates the panel and restarts the timer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ProgressPanelPresenter : MonoBehaviour
{
    public Text actionName;
    public Image progressBar;
    
    float timestamp;
    float timeToFade = 1f;

    public void Update()
    {
        if(Time.time > timestamp + timeToFade) { gameObject.SetActive(false); }
    }

    public void OnProgressChange(UnityEngine.Object obj)
    {
        // Objects that are not IProgressable become null and are ignored.
        OnProgressChange(obj as IProgressable);
    }

    public void OnProgressChange (IProgressable work)
    {
        if(work == null)
        {
            return;
        }

        gameObject.SetActive(true);
        actionName.text = work.GetWorkName();
        progressBar.fillAmount = work.GetProgress();
        timestamp = Time.time;
    }
}
