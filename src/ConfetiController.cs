/*
 * Keeps the last awakened instance static so any caller can play confetti.
 */
using UnityEngine;

public class ConfetiController : MonoBehaviour
{
    public static ConfetiController instance;
    public ParticleSystem confeti;

    void Awake()
    {
        instance = this;
    }

    public void Play()
    {
        confeti.Play();
    }
}
