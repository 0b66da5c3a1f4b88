/*
 * Shows elapsed time on four digit sprites. Seconds build up each frame between Resume and Pause,
 * and the sprites show mm:ss below an hour and hh:mm from an hour on. Digit d uses sprite id zero
 * + d. A cap object covers the timer while it is hidden, and that choice is read from and written
 * back to GeneralSettings.
 */
using UnityEngine;
using System.Collections;

public class CompleteTimer : MonoBehaviour
{
    /// <summary>
    /// Counts up from zero only while active, and Pause keeps the value.
    /// </summary>
    public float seconds = 0;
    private bool active = false;

    public Transform anchor;
    public tk2dSprite hourOne, hourTwo, minOne, minTwo;
    private int zero = 10;

    public GameObject cap;
    private bool timerIsVisible = true;

    void Awake() {
    }

    IEnumerator time() {
        while(true) {
            yield return new WaitForSeconds(2);
            hourOne.spriteId = zero + Random.Range(0, 9);
            hourTwo.spriteId = zero + Random.Range(0, 9);
            minOne.spriteId = zero + Random.Range(0, 9);
            minTwo.spriteId = zero + Random.Range(0, 9);
        }
    }

    void Start() {
        transform.position = new Vector3(anchor.position.x, anchor.position.y, transform.position.z);
        timerIsVisible = GeneralSettings.GameboardTimerIsVisible;
        cap.SetActive(!timerIsVisible);
    }

    void Update() {
        if (active) {
            seconds += Time.deltaTime;
            UpdateSprites();
        }
    }

    public void SwitchVIsibleState() {
        timerIsVisible = !timerIsVisible;
        GeneralSettings.GameboardTimerIsVisible = timerIsVisible;
        cap.SetActive(!timerIsVisible);
    }

    private void UpdateSprites() {
        // mins holds the total minutes, so under an hour it is the minute value, while above an
        // hour the tens digit needs hours * 60 taken off. For example, 3725 s gives 1 h and 62
        // min, which shows 01:02, while 125 s shows 02:05.
        int hours = (int)seconds / 3600;
        int mins = (int)seconds / 60;
        int sec = (int)seconds % 60;

        if (hours > 0) {
            hourOne.spriteId = hours < 10 ? zero : zero + (int)System.Math.Floor(hours / 10f);
            hourTwo.spriteId = hours == 0 ? zero : zero + hours % 10;

            minOne.spriteId = mins < 10 ? zero : zero + (int)System.Math.Floor((mins - hours * 60) / 10f);
            minTwo.spriteId = mins == 0 ? zero : zero + mins % 10;
        } else {
            hourOne.spriteId = mins < 10 ? zero : zero + (int)System.Math.Floor(mins / 10f);
            hourTwo.spriteId = mins == 0 ? zero : zero + mins % 10;

            minOne.spriteId = sec < 10 ? zero : zero + (int)System.Math.Floor(sec / 10f);
            minTwo.spriteId = sec == 0 ? zero : zero + sec % 10;
        }
    }

    public void Pause() {
        active = false;
    }

    public void Resume() {
        active = true;
    }
    
    private string FormatTime() {
        return string.Format("{0:00}:{1:00}", (int)seconds / 60, (int)seconds % 60);
    }
}
