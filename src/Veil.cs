/*
 * A singleton Image overlay that can be shown and hidden, either directly or after a countdown run
 * in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class Veil : MonoBehaviour
{
    public static Veil instance;

    public Image veilImage;

    bool activeTimer = false;
    float timer;

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        if (activeTimer)
        {
            // Counts down only while a timed veil is active. Calling ActiveVeilWithTimer again
            // restarts the countdown, and DisableVeil stops it.
            timer -= Time.deltaTime;
            if (timer < 0f)
            {
                veilImage.enabled = false;
                activeTimer = false;
            }
        }
    }

    public void ActiveVeilWithTimer(float seconds)
    {
        veilImage.enabled = true;
        activeTimer = true;
        timer = seconds;
    }

    public void DisableVeil()
    {
        veilImage.enabled = false;
        activeTimer = false;
    }
}
