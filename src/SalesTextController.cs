using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts down the time left of the current sale: "2d 04:05:06", or "04:05:06" on the last day,
/// stopping at 00:00:00.
/// </summary>
public class SalesTextController : MonoBehaviour
{
    [SerializeField]
    private Text timeText;

    private DateTime? endDate;

    public void Init(DateTime? endDate)
    {
        this.endDate = endDate;
        UpdateText();
    }

    void Update()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (endDate == null) return;
        TimeSpan left = endDate.Value - DateTime.Now;
        if (left < TimeSpan.Zero) left = TimeSpan.Zero;
        string time = left.ToString(@"hh\:mm\:ss");
        timeText.text = left.Days > 0 ? left.Days + "d " + time : time;
    }
}
