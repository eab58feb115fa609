/*
 * Marks a scroll page and holds the child object whose scale changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectContentAdjusterPage : MonoBehaviour
{
	public GameObject content;
}
