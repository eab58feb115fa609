using UnityEngine;

/// <summary>
/// Marks the game screen's sales text; the game controller only holds a reference to it.
/// </summary>
public class SalesTextAnimator : MonoBehaviour
{
}
