/*
 * Narrows this camera's viewport to full height and a width of 1 over the main camera's aspect,
 * e.g. aspect 2 gives a width of 0.5.
 */
using UnityEngine;


public class PreviewCameraController : MonoBehaviour 
{
	void Start()
	{
		Debug.Log("Camera aspect " + gameObject.GetComponent<Camera>().aspect);
		gameObject.GetComponent<Camera>().rect = new Rect(0, 0, 1.0f/Camera.main.aspect , 1);
		Debug.Log("Camera aspect " + gameObject.GetComponent<Camera>().aspect);
	}
}
