using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the brain size, counting up from the old size to the new one after a delay.
/// </summary>
public class BrainTextController : MonoBehaviour
{
    [SerializeField]
    private Text brainText;

    public void SetBrainSize(int from, int to, float delay, float duration)
    {
        StopAllCoroutines();
        brainText.text = from.ToString();
        StartCoroutine(Count(from, to, delay, duration));
    }

    private IEnumerator Count(int from, int to, float delay, float duration)
    {
        yield return new WaitForSeconds(delay);
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            brainText.text = Mathf.RoundToInt(from + (to - from) * time / duration).ToString();
            yield return null;
        }
        brainText.text = to.ToString();
    }
}
