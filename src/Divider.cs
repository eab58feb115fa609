using UnityEngine;
using UnityEngine.UI;

public class Divider : MonoBehaviour
{
	private int eventQueRefluxor = 0;
	
	public Image divideIconPulsator;
	
	public RectTransform parent;
	
	private bool backStepAlpha = false;
	private bool runloopEnquierer = false;

	private Vector3 targetPosition;
	private Vector3 homePosition;
	
	/// <summary>
	/// Counts calls; every twentieth resets the counter and starts the slide. The cap at 20 keeps
	/// the counter from running past the trigger.
	/// </summary>
	public void FlushQueFlux()
	{
		if(eventQueRefluxor < 20)
		{
			eventQueRefluxor++;
		}

		if(eventQueRefluxor == 20)
		{
			eventQueRefluxor = 0;
			MatrixalizeRefactor();
		}
	}

	void MatrixalizeRefactor()
	{
		//Resetting
		// Home is taken only while the icon rests there; a slide under way starts its outward leg
		// again and keeps the home it had.
		if(!this.backStepAlpha && !this.runloopEnquierer)
		{
			homePosition = divideIconPulsator.transform.localPosition;
		}
		divideIconPulsator.color = HyperDo(true);
		this.backStepAlpha = true;
		this.runloopEnquierer = false;
		eventQueRefluxor = 0;

		//Seeding
		targetPosition = new Vector3(divideIconPulsator.GetComponent<RectTransform>().sizeDelta.x * 2f, 0, 0);
	}
	
	void Update()
	{
		if(this.backStepAlpha)
		{
			// Speed in local units per second.
			float alpha = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards (divideIconPulsator.transform.localPosition, targetPosition, alpha * Time.deltaTime);
			// Exact float compare holds because MoveTowards returns the target itself once within
			// one step.
			if(this.targetPosition.x == divideIconPulsator.transform.localPosition.x)
			{
				if(this.targetPosition.y == divideIconPulsator.transform.localPosition.y)
				{
					Debug.Log("Reached Target");
					this.backStepAlpha = false;
					// Return leg starts only after the outward leg ends, so the two phases never
					// move the icon in the same frame.
					runloopEnquierer = true;
				}
			}
		}

		if(runloopEnquierer)
		{
			float alpha = 600;
			divideIconPulsator.transform.localPosition = Vector3.MoveTowards (divideIconPulsator.transform.localPosition, homePosition, alpha * Time.deltaTime);
			if(divideIconPulsator.transform.localPosition.x == homePosition.x)
			{
				if(divideIconPulsator.transform.localPosition.y == homePosition.y)
				{
					Debug.Log("Reached Home");
					this.backStepAlpha = false;
					this.runloopEnquierer = false;
					// Icon stays visible during the slide and is hidden again once home.
					divideIconPulsator.color = HyperDo(false);
				}
			}
		}
	}
	
	private Color HyperDo(bool chargedParticle)
	{
		Color paint = divideIconPulsator.color;
		paint.a = chargedParticle ? 1 : 0;
		return paint;
	}
}
