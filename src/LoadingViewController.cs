/*
 * Shows a fill bar and percentage that creep toward a stage-based target, then unload this scene
 * at 100%. The integer overload sets a ceiling and restarts a coroutine that steps the float
 * overload upward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LoadingViewController : ViewController
{
    public Image ProgressBar;
    public Text ProgressNum;

    private bool didStart = false;


    private float progressMax;
    public void UpdateProgressBar(int currentState, int totalState)
    {
        var current = (float)currentState;
        var total = (float)totalState;

        // For stage 2 of 4, the bar starts at 0.5 and creeps to about 0.65.
        progressMax = (current / total) + 0.15f;
        StopAllCoroutines();
        StartCoroutine(countUpProgress(0.015f, (current / total)));
    }

    public void UpdateProgressBar(float progress)
    {
        if (progress >= 1f)
        {
            progress = 1f;
        }

        ProgressBar.fillAmount = progress;
        ProgressNum.text = Mathf.Round(progress * 100) + "%";
        // Any value of 1 or more ends the loading screen.
        if (1f - progress <= float.Epsilon || 1f - progress == 0)
        {
            UnloadSelfScene();
        }
    }

    IEnumerator countUpProgress(float time2wait, float progress)
    {
        yield return new WaitForSeconds(time2wait);
        UpdateProgressBar(progress);
        if (progress <= 0.98f && progress <= progressMax)
        {
            progress += 0.01f;
            var next = UnityEngine.Random.Range(0.01f, 0.03f);
            // Past 60%, steps come every 0.05–0.25 s instead of 0.01–0.03 s.
            if (progress >= 0.6f)
            {
                next = UnityEngine.Random.Range(0.05f, 0.25f);
            }
            StartCoroutine(countUpProgress(next, progress));
        }
    }
}
