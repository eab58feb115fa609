/*
 * Plays the game's sound effects from AudioSources assigned in the Inspector. Each public Play
 * method picks one source and passes it, with an optional delay, to PlayAudioSource.
 * PlayAudioSource logs an error and returns if the source is null, and does nothing if the user's
 * sound setting is off. Otherwise it plays the source at once when the delay is exactly zero, or
 * starts a coroutine that waits that many seconds first. The sound setting is checked when the
 * call is made, not again when a delayed clip starts.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Fenlera;

/// <summary>
/// Unity adds an AudioSource to this GameObject if it has none when the component is added.
/// </summary>
[RequireComponent (typeof(AudioSource))]
public class AudioManager : Singleton<AudioManager> 
{
	/// <summary>
	/// tileAudio1 to tileAudio16 hold one sound per count of selected tiles; PlayTileSelected
	/// chooses among them.
	/// </summary>
	[SerializeField]
	private AudioSource tileAudio1;

	[SerializeField]
	private AudioSource tileAudio2;

	[SerializeField]
	private AudioSource tileAudio3;

	[SerializeField]
	private AudioSource tileAudio4;

	[SerializeField]
	private AudioSource tileAudio5;

	[SerializeField]
	private AudioSource tileAudio6;

	[SerializeField]
	private AudioSource tileAudio7;

	[SerializeField]
	private AudioSource tileAudio8;

	[SerializeField]
	private AudioSource tileAudio9;

	[SerializeField]
	private AudioSource tileAudio10;

	[SerializeField]
	private AudioSource tileAudio11;

	[SerializeField]
	private AudioSource tileAudio12;

	[SerializeField]
	private AudioSource tileAudio13;

	[SerializeField]
	private AudioSource tileAudio14;

	[SerializeField]
	private AudioSource tileAudio15;

	[SerializeField]
	private AudioSource tileAudio16;

	[SerializeField]
	private AudioSource correctAudio;

	[SerializeField]
	private AudioSource correctLastAudio;

	[SerializeField]
	private AudioSource brainAnimationAudio;

	[SerializeField]
	private AudioSource useHintAudio;

	[SerializeField]
	private AudioSource packCompleteAudio;

	[SerializeField]
	private AudioSource chapterCompleteAudio;

	[SerializeField]
	private AudioSource earnHintAudio;

	[SerializeField]
	private AudioSource packCompleteNoHintAudio;

	[SerializeField]
	private AudioSource chapterCompleteNoHintAudio;

	[SerializeField]
	private AudioSource purchaseOpenBox;

	/// <summary>
	/// Indexed directly by step in PlayHintometerStep, so a step outside 0 to Count - 1 throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public List<AudioSource> hintometerStepAudio;


	void Start()
	{

	}

	/// <summary>
	/// Counts 1 to 16 map to tileAudio1 to tileAudio16 in order.
	/// </summary>
	public void PlayTileSelected(int selectedTileCount, float delay = 0)
	{
		AudioSource audioSource;

		switch (selectedTileCount)
		{
			case 1:
				audioSource = tileAudio1;
				break;
			case 2:
				audioSource = tileAudio2;
				break;
			case 3:
				audioSource = tileAudio3;
				break;
			case 4:
				audioSource = tileAudio4;
				break;
			case 5:
				audioSource = tileAudio5;
				break;
			case 6:
				audioSource = tileAudio6;
				break;
			case 7:
				audioSource = tileAudio7;
				break;
			case 8:
				audioSource = tileAudio8;
				break;
			case 9:
				audioSource = tileAudio9;
				break;
			case 10:
				audioSource = tileAudio10;
				break;
			case 11:
				audioSource = tileAudio11;
				break;
			case 12:
				audioSource = tileAudio12;
				break;
			case 13:
				audioSource = tileAudio13;
				break;
			case 14:
				audioSource = tileAudio14;
				break;
			case 15:
				audioSource = tileAudio15;
				break;
			case 16:
				audioSource = tileAudio16;
				break;
			// Any other count, including 0, negatives and anything above 16, reuses tileAudio16;
			// for example, a count of 20 plays tileAudio16.
			default:
				audioSource = tileAudio16;
				break;
		}

		PlayAudioSource (audioSource, delay);
	}

	public void PlayCorrectAudio(float delay = 0)
	{
		PlayAudioSource(correctAudio, delay);
	}

	public void PlayCorrectLastAudio(float delay = 0)
	{
		PlayAudioSource(correctLastAudio, delay);
	}

	public void PlayBrain(float delay = 0)
	{
		PlayAudioSource(brainAnimationAudio, delay);
	}

	public void PlayHint(float delay = 0)
	{
		PlayAudioSource (useHintAudio, delay);
	}

	public void PlayPackComplete(float delay = 0)
	{
		PlayAudioSource(packCompleteAudio, delay);
	}

	public void PlayChapterComplete(float delay = 0)
	{
		PlayAudioSource(chapterCompleteAudio, delay);
	}

	public void PlayEarnHint(float delay = 0)
	{
		PlayAudioSource(earnHintAudio, delay);
	}

	public void PlayHintometerStep(int step, float delay = 0)
	{
		PlayAudioSource(hintometerStepAudio[step], delay);
	}

	public void PlayPackCompleteNoHint(float delay = 0)
	{
		PlayAudioSource(packCompleteNoHintAudio, delay);
	}

	public void PlayChapterCompleteNoHint(float delay = 0)
	{
		PlayAudioSource(chapterCompleteNoHintAudio, delay);
	}

	public void PlayPurchaseOpenBox(float delay = 0)
	{
		PlayAudioSource(purchaseOpenBox, delay);
	}

	private void PlayAudioSource(AudioSource audioSource, float delay = 0)
	{
		// A missing Inspector assignment is logged instead of thrown, so the caller carries on
		// with no sound.
		if (audioSource == null) 
		{
			Debug.LogError ("AudioManager: Failed to play null AudioSource");
			return;
		}

		// With sound off, nothing is scheduled, so a delayed sound requested now is dropped and
		// not played later.
		if (soundEnabled())
		{
			// Only an exact zero plays in the same frame; any other value, negatives included,
			// goes through the coroutine.
			if (delay == 0) 
			{
				audioSource.Play ();
			} 
			else 
			{
				StartCoroutine (PlayAudioSourceWithDelay (audioSource, delay));
			}
		}
	}
	
	/// <summary>
	/// Runs on this MonoBehaviour; if the GameObject is deactivated or destroyed before the wait
	/// ends, Unity stops the coroutine and the sound never plays.
	/// </summary>
	private IEnumerator PlayAudioSourceWithDelay(AudioSource audioSource, float delay)
	{
		yield return new WaitForSeconds (delay);
		audioSource.Play ();
	}
	
	/// <summary>
	/// Goes through UserProperties.Instance on every call, so that instance must exist before any
	/// sound is requested.
	/// </summary>
	private bool soundEnabled()
	{
		return UserProperties.Instance.settings.soundOn;
	}
}
