/*
 * Shows a word in the attached Text, fading it in on the first Display call and out on FadeOut;
 * the displaying flag keeps later Display calls from restarting the fade.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordDisplayController : MonoBehaviour
{
    private bool displaying;
    private string currentWord;
    private Text text;

    private void Awake()
    {
		text = GetComponent<Text> ();
        text.text = string.Empty;
    }

    private void OnEnable()
    {
        Clear();
    }

    public void Display(string text)
    {
        if (!displaying)
        {
            displaying = true;
            FadeIn();
        }

        this.text.text = text;
    }

    public void FadeOut()
    {
        displaying = false;
        if( text )
            text.CrossFadeAlpha(0.0f, 0.3f, true);
    }

    public void FadeIn()
    {
        currentWord = string.Empty;
        text.CrossFadeAlpha(1.0f, 0.3f, true);
    }

    private void Clear()
    {
        displaying = false;
		text.text = string.Empty;
        // Setting alpha to zero directly makes the next FadeIn start from invisible.
        text.canvasRenderer.SetAlpha(0.0f);
    }
}
