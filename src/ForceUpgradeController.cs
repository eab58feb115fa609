using UnityEngine;
using UnityEngine.UI;
using Fenlera;

public class ForceUpgradeController : MonoBehaviour
{
	public WBText text;




	void OnEnable() 
	{
		UpdateText();
	}
	
	// Use this for initialization
	void Start () 
	{
		UpdateText();
	}
	
	private void UpdateText() 
	{
		// Set text once at the beginning of the Level.
		string textKey = "force_upgrade_message_android";

		text.key = textKey;
		text.text = Singleton<Syreza.MasterCommanderBase>.Instance.Localization.GetString(text.key);
	}

}
