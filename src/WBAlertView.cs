/*
 * Alert view type that adds nothing to AlertViewNew.
 */
using Fenlera;
using UnityEngine.UI;
using UnityEngine;

public class WBAlertView : AlertViewNew
{
}
