using TMPro;
using UnityEngine;

/// <summary>
/// A countdown shown in a text. It runs once started unless paused, and is finished once a running
/// countdown reached zero, until it is stopped.
/// </summary>
public class TimerController : MonoBehaviour
{
    public TMP_Text timerText;

    float secondsLeft;
    bool running = false;
    bool paused = false;

    public void Init(float seconds, bool paused)
    {
        this.secondsLeft = seconds;
        this.paused = paused;
        this.running = true;
        this.UpdateDisplay();
    }

    void Update()
    {
        if (!this.running || this.paused)
            return;
        this.secondsLeft = Mathf.Max(0f, this.secondsLeft - Time.deltaTime);
        this.UpdateDisplay();
    }

    public bool IsFinished()
    {
        return this.running && this.secondsLeft <= 0f;
    }

    public void Stop()
    {
        this.running = false;
    }

    public void Pause(bool paused)
    {
        this.paused = paused;
    }

    public void UpdateDisplay()
    {
        int seconds = Mathf.CeilToInt(this.secondsLeft);
        this.timerText.text = string.Format("{0}:{1:00}", seconds / 60, seconds % 60);
    }
}
