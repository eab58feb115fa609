/*
 * Sequences the spinner's audio through its start, loop and stop phases. SpinnerStart plays the
 * start sound and a looping bling. Update then starts the main loop once the start sound ends.
 * After SpinnerStop, it lets the bling finish its last pass before playing the slow-start bling
 * once. Ticks from the ticker only sound after the stop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class SpinnerSoundManager : MonoBehaviour
{
    [SerializeField]
    private AudioSource tickSound;
    [SerializeField]
    private AudioSource spinnerLoopSound;
    [SerializeField]
    private AudioSource spinnerSlowStartSound;
    [SerializeField]
    private AudioSource spinnerBlingLoop;
    [SerializeField]
    private AudioSource spinnerBlingSlowStart;
    [SerializeField]
    private AudioSource spinnerHintWin;
    [SerializeField]
    private AudioSource spinnerStartSound;

    [SerializeField]
    private AudioSource tapToStop;

    public List<AudioSource> blingArpeggio;
    private int blingIndex = 0;
    private bool spinnerStopped = false;
    private bool spinnerSlowStartPlayed = false;

    public void HintWin()
    {
        spinnerHintWin.Play();
    }

    public void SpinnerStart()
    {
        spinnerStopped = false;
        spinnerSlowStartPlayed = false;
        blingIndex = 0;
        spinnerBlingLoop.loop = true;
        spinnerStartSound.Play();
        spinnerBlingLoop.Play();
    }

    public void SpinnerStop()
    {
        spinnerStopped = true;
        spinnerLoopSound.Stop();
        // Turning looping off lets the current pass finish, which Update waits for before the
        // slow-start bling.
        spinnerBlingLoop.loop = false;
        tapToStop.Play();
    }

    private void Update()
    {
        // Checked every frame while spinning, so the loop sound restarts whenever it stops.
        if (!spinnerStopped && !spinnerStartSound.isPlaying && spinnerBlingLoop.isPlaying && !spinnerLoopSound.isPlaying)
        {
            spinnerLoopSound.Play();
        }
        else if (spinnerStopped && !spinnerBlingLoop.isPlaying && !spinnerBlingSlowStart.isPlaying && !spinnerSlowStartPlayed)
        {
            spinnerSlowStartPlayed = true;
            spinnerBlingSlowStart.Play();
        }
    }

    public void SpinnerTick()
    {
        if (spinnerStopped)
        {
            PlayTickSound();
        }
    }

    private void PlayTickSound()
    {
        // Ticks are skipped while the slow-start sound is playing.
        if (!spinnerSlowStartSound.isPlaying)
        {
            var variance = 0.01f;
            // Each tick gets a pitch drawn between 0.99 and 1.01.
            tickSound.pitch = Random.Range(1 - variance, 1 + variance);
            tickSound.Play();
        }
    }

    private void PlayBlingSound()
    {
        if (!spinnerBlingSlowStart.isPlaying)
        {
            if (blingIndex >= blingArpeggio.Count)
            {
                blingIndex = 0;
            }

            var sound = blingArpeggio[blingIndex];
            sound.Play();
            blingIndex++;
        }
    }
}
