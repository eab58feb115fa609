/*
 * Development-only IMGUI overlay that draws a SOLVE button calling the game controller's
 * ShowSolution; in other environments Start destroys this component.
 */
using UnityEngine;
using Fenlera;
using Syreza;
using System;
using UnityEngine.SceneManagement;

public class DeveloperGameConsole : MonoBehaviour
{
  
	[SerializeField] WB2GameController gameController;

	void Start() {
		if (Syreza.Environment.Instance.type != Syreza.EnvironmentType.Development) {
			Destroy(this);
		}
	}

	void OnGUI() {
		float width = UnityEngine.Screen.width / 5.0f;
		float height = UnityEngine.Screen.height / 9.0f;

		// The button sits at the right edge and is a fifth of the screen wide.
		if (GUI.Button(new Rect((Screen.width - width), 110.0f, width, height), "SOLVE")) {
			gameController.ShowSolution();
		}

	}


}
