/*
 * Slides an icon out to the right and back home each time a call counter reaches 20, showing the
 * icon only while it travels. CountAndSlide arms the slide by setting the target and the
 * isMovingOut flag, and Update moves the icon frame by frame. Each leg ends by handing off to the
 * next flag until both are clear.
 */
using UnityEngine;
using UnityEngine.UI;

public class Divider : MonoBehaviour
{
	private int callCount = 0;
	
	public Image divideIconPulsator;
	
	public RectTransform parent;
	
	private bool isMovingOut = false;
	private bool isMovingHome = false;

	private Vector3 targetPosition;
	private Vector3 homePosition;
	
	/// <summary>
	/// Only every 20th call starts a slide: the counter climbs to 20, triggers, and resets to 0.
	/// </summary>
	public void CountAndSlide()
	{
		if(callCount < 20)
		{
			callCount++;
		}

		if(callCount == 20)
		{
			callCount = 0;
			StartSlide();
		}
	}

	void StartSlide()
	{
		//Resetting
		// Home is taken only while the icon rests there; a slide under way starts its outward leg
		// again and keeps the home it had.
		if(!this.isMovingOut && !this.isMovingHome)
		{
			homePosition = divideIconPulsator.transform.localPosition;
		}
		divideIconPulsator.color = GetIconColor(true);
		this.isMovingOut = true;
		this.isMovingHome = false;
		callCount = 0;

		//Seeding
		targetPosition = new Vector3(divideIconPulsator.GetComponent<RectTransform>().sizeDelta.x * 2f, 0, 0);
	}
	
	void Update()
	{
		if(this.isMovingOut)
		{
			float speed = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards (divideIconPulsator.transform.localPosition, targetPosition, speed * Time.deltaTime);
			// Exact comparison works because MoveTowards returns the target itself once it lies
			// within the step distance.
			if(this.targetPosition.x == divideIconPulsator.transform.localPosition.x)
			{
				if(this.targetPosition.y == divideIconPulsator.transform.localPosition.y)
				{
					Debug.Log("Reached Target");
					this.isMovingOut = false;
					isMovingHome = true;
				}
			}
		}

		if(isMovingHome)
		{
			float speed = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards (divideIconPulsator.transform.localPosition, homePosition, speed * Time.deltaTime);
			if(divideIconPulsator.transform.localPosition.x == homePosition.x)
			{
				if(divideIconPulsator.transform.localPosition.y == homePosition.y)
				{
					Debug.Log("Reached Home");
					this.isMovingOut = false;
					this.isMovingHome = false;
					// Setting alpha to 0 hides the icon again once it is back at rest.
					divideIconPulsator.color = GetIconColor(false);
				}
			}
		}
	}
	
	private Color GetIconColor(bool visible)
	{
		Color color = divideIconPulsator.color;
		color.a = visible ? 1 : 0;
		return color;
	}
}
