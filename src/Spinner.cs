/*
 * Builds a wheel of slices from spinner items and turns it, either by dragging or by an open-ended
 * linear DOTween spin, then eases it onto a prize chosen in advance. Init creates the slices,
 * SetWinItem stores the prize and its callback, and StartSpin begins the spin. SpinToWinningItem,
 * which Update also calls on any mouse-button release, kills that tween and eases to the prize's
 * angle; SpinComplete then fires the callback. The static isAutoSpinning flag blocks dragging and
 * new spins, and isStopping lets the stop sequence run only once until something outside clears
 * it.
 */
using System;
using Syreza;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Experimental.PlayerLoop;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class Spinner : MonoBehaviour
{
	#region INSPECTOR FIELDS

	[SerializeField]
	private Image 					spinnerBackground;

	[SerializeField]
	private SpinnerTickerController tickerController;

	[SerializeField]
	private GameObject 				slicePrefab5x;
    
    [SerializeField]
    private GameObject 				slicePrefab6x;

	[SerializeField]
	private GameObject 				slicePrefab8x;

	#endregion

    /// <summary>
    /// Kept from Init; slice i sits at i times 360/Length degrees, which GetWinItemDegree relies
    /// on.
    /// </summary>
    private SpinnerItem[] 			spinnerItems;
    private SpinnerItem 			winItem;
	/// <summary>
	/// Set by SetWinItem and invoked unguarded in SpinComplete, so SetWinItem must run before a
	/// spin finishes.
	/// </summary>
	private event Action			onWin;

	//Hint slice
	public Image 					hintIcon;
	/// <summary>
	/// Written by SpinnerController before it lifts the hint icon, so the icon can be put back at
	/// that spot under hintIconParent.
	/// </summary>
	public Vector3 					hintIconorigLocalPos;
	public Transform 				hintIconParent;

	/// <summary>
	/// Static, so every Spinner shares it; true from the start of an auto spin until SpinComplete,
	/// and it blocks both OnClick dragging and a second StartSpin tween.
	/// </summary>
	public static bool 				isAutoSpinning = false;
	/// <summary>
	/// True means a negative z turn, which Unity draws as clockwise.
	/// </summary>
	private bool 					rightSpin = false;

	//Manual spin
	private float 					manualRotationSensitivity;
	private Vector3 			 	previousMousePos;
	private Vector3 				mouseOffset;
	private float 					previousRotationZ;
	private Vector3 				rotation;
	/// <summary>
	/// Static; OnClick sets it and OnRelease clears it, and Update only turns the wheel while it is
	/// true.
	/// </summary>
	public static bool 				isManuallyRotating = false;
	public static bool 				isUserHolding = false;

	//Sound
	public SpinnerSoundManager 		soundManager;

	//AUTO SPIN
	private float 					timePerSpin;
	private int						spins;
	/// <summary>
	/// Set by the first SpinToWinningItem call and cleared only from outside
	/// (SpinnerController.OnHide), so later mouse releases cannot restart the stop.
	/// </summary>
	public bool						isStopping = false;
	/// <summary>
	/// Handle to the open-ended spin, so SpinToWinningItem can kill it wherever it stands.
	/// </summary>
	private Tween 					autoSpinTween;

    #region UNITY METHODS

    // Use this for initialization
    private void Start () {
	    // Scales the world-space mouse delta into degrees per frame.
	    manualRotationSensitivity = 0.4f;
	    rotation = Vector3.zero;
    }
	
	// Update is called once per frame
	private void Update () {

		if (isManuallyRotating)
		{
			// Delta since the last frame in world units; the quadrant tests below measure against
			// the world origin.
			mouseOffset = Camera.main.ScreenToWorldPoint(Input.mousePosition) - previousMousePos;

			// The quadrant comes from the previous pointer position; a point exactly on an axis
			// falls through to the last branch. Example: previous position (-2,-1) and offset
			// (0.5,0) give z = 0.5 * 0.4 = 0.2, so rightSpin becomes false below.
			if (previousMousePos.x < 0 && previousMousePos.y < 0 )
			{
				//In lower left-quadrant mouse dragging right or up rotates the spinner clockwise
				rotation.z = (mouseOffset.x - mouseOffset.y) * manualRotationSensitivity;
			} else if (previousMousePos.x < 0 && previousMousePos.y > 0 )
			{
				//In upper left-quadrant mouse dragging right or down rotates the spinner clockwise 
				rotation.z = (-mouseOffset.x - mouseOffset.y) * manualRotationSensitivity;
			} else if (previousMousePos.x > 0 && previousMousePos.y > 0 )
			{
				//In upper right-quadrant mouse dragging right or down rotates the spinner clockwise 
				rotation.z = (-mouseOffset.x + mouseOffset.y) * manualRotationSensitivity;
			}
			else
			{
				//In lower right-quadrant mouse dragging right or up rotates the spinner clockwise 
				rotation.z = (mouseOffset.x + mouseOffset.y) * manualRotationSensitivity;
			}

			// The ticker is only told when the sign flips, because SetDirection also clears its
			// last collider; a zero step changes nothing.
			if (rotation.z > 0)
			{
				if (rightSpin)
				{
					tickerController.SetDirection(false);
				}

				rightSpin = false;
			}
			else if (rotation.z < 0)
			{
				if (!rightSpin)
				{
					tickerController.SetDirection(true);
				}

				rightSpin = true;
			}

			transform.Rotate(rotation);

			previousRotationZ = transform.rotation.z;
			// Re-reads the pointer after rotating, so the next frame's delta starts from here.
			previousMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}

		// Fires on any left-button release, during a drag or not; the isStopping guard makes only
		// the first one count.
		if (Input.GetMouseButtonUp(0))
		{
			SpinToWinningItem();
		}
	}

	#endregion

	#region USER INPUT

	/// <summary>
	/// Starts a drag only while no auto spin is running, and seeds previousMousePos so the first
	/// Update delta starts from the click point.
	/// </summary>
	public void OnClick()
	{
		if (isAutoSpinning == false)
		{
			isManuallyRotating = true;
			previousMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
	}

	public void OnRelease()
	{
		isManuallyRotating = false;

		// A release with under 15 world units of last-frame movement on both axes ends the drag
		// without a spin.
		if (Math.Abs(mouseOffset.x) < 15 && Math.Abs(mouseOffset.y) < 15)
		{
			return;
		}

		//In lower left-quadrant mouse dragging right or up rotates the menu clockwise
		if (previousMousePos.x < 0 && previousMousePos.y < 0)
		{
			//Mouse drag to the right or to the up, start spinning clockwise
			if (Math.Abs(mouseOffset.x) > Math.Abs(mouseOffset.y))
			{
				StartSpin (mouseOffset.x < 0, mouseOffset.x);
			} 
			else
			{
				StartSpin (mouseOffset.y > 0, mouseOffset.y);
			}
		} 
		else if (previousMousePos.x < 0 && previousMousePos.y > 0 ) 
		{
			//Mouse drag to the right or to the down, start spinning clockwise
			if (Math.Abs(mouseOffset.x) > Math.Abs(mouseOffset.y))
			{
				StartSpin (mouseOffset.x > 0, mouseOffset.x);
			} 
			else
			{
				StartSpin (mouseOffset.y > 0, mouseOffset.y);
			}
		} 
		else if (previousMousePos.x > 0 && previousMousePos.y > 0 )
		{
			//Mouse drag to the right or to the down, start spinning clockwise
			if (Math.Abs(mouseOffset.x) > Math.Abs(mouseOffset.y))
			{
				StartSpin (mouseOffset.x > 0, mouseOffset.x);
			} 
			else
			{
				StartSpin (mouseOffset.y < 0, mouseOffset.y);
			}
		} 
		else if (previousMousePos.x > 0 && previousMousePos.y < 0 )
		{
			//Mouse drag to the right or to the up, start spinning clockwise
			if (Math.Abs(mouseOffset.x) > Math.Abs(mouseOffset.y))
			{
				StartSpin (mouseOffset.x < 0, mouseOffset.x);
			} 
			else
			{
				StartSpin (mouseOffset.y < 0, mouseOffset.x);
			}
		}
	}

	#endregion

	/// <summary>
	/// Builds one slice per item in order, so the item index equals the slice position, then hooks
	/// the knob reparenting to the parent view's OnWillShow.
	/// </summary>
	public void Init(SpinnerItem[] spinnerItems)
	{
		this.spinnerItems = spinnerItems;
		for (var i = 0; i < spinnerItems.Length; i++)
		{
			CreateSlice(i, spinnerItems);
		}

		GetComponentInParent<WBViewController>().OnWillShow += SetKnobsAtFront;
	}

	public void SetWinItem(SpinnerItem winItem, Action onWin)
	{
		this.winItem = winItem;
		this.onWin = onWin;
	}

	private void SetKnobsAtFront()
	{
		// SetParent appends each tagged knob as the last child, so it draws after the slices
		// created in Init, and on top of them.
		var knobs = GameObject.FindGameObjectsWithTag("SpinnerKnob");
		foreach (var knob in knobs)
		{
			knob.transform.SetParent(transform);
		}
	}

	#region SPINNERCONTROLS

    /// <summary>
    /// Only a call made while idle starts the tween; a call during a spin just updates the
    /// direction state and the ticker.
    /// </summary>
    public void StartSpin(bool rightSpin, float force)
	{
		tickerController.SetDirection(rightSpin);

		this.rightSpin = rightSpin;

		spins = (int)Mathf.Abs(force / 10);

		if (spins > 10)
		{
			spins = 10;
		}

		spins = 99999;

		// With spins at 99999, the target is 35,999,640 degrees (negated for a right spin) over
		// 39,999.6 seconds, so in practice the linear tween runs until SpinToWinningItem kills it.
		float targetAngle = spins * 360;

		if (rightSpin)
		{
			targetAngle *= -1;
		}

		timePerSpin = 0.4f;

		if (timePerSpin < 0.1f)
		{
			Debug.Log("++++ time per spin " + timePerSpin + " setting to 0.1f.");
			timePerSpin = 0.1f;
		}

		Debug.Log("SPINS: " + spins + "(time per spin: " + timePerSpin + ")" );

		if (isAutoSpinning == false)
		{
			isAutoSpinning = true;
			// FastBeyond360 lets the angle pass 360 instead of taking the short way; nothing moves
			// during the 0.15 s delay.
			autoSpinTween = spinnerBackground.transform.DORotate(new Vector3(0, 0, targetAngle), spins * timePerSpin, RotateMode.FastBeyond360).SetEase (Ease.Linear).SetDelay(0.15f);

            tickerController.OnSpinStart();
		}
	}

	public void SpinToWinningItem()
	{
		if (isStopping)
		{
			return;
		}

		isStopping = true;

		// Killing without completing leaves the wheel at its current angle instead of jumping to
		// the far target.
		autoSpinTween.Kill(false);

		var minSpins = spins;

		if (minSpins < 3)
		{
			minSpins = 3;
		}
            
        minSpins = 2;

		float winAngle;

		if (rightSpin)
		{
			// Right spins go negative. Example with minSpins 2 and an item degree of 90: a right
			// spin gives -(720 - 90) = -630, a left spin gives 720 + 90 = 810.
			winAngle = (minSpins * 360 - GetWinItemDegree()) * -1;
		}
		else
		{
			winAngle = minSpins * 360 + GetWinItemDegree();
		}

		winAngle += spinnerBackground.rectTransform.rotation.z;

		// 2 turns * 0.4 s * 5 = 4 s of OutExpo easing toward the prize.
		var time = (minSpins * timePerSpin) * 5;

		spinnerBackground.transform.DORotate(new Vector3(0, 0, winAngle), time, RotateMode.FastBeyond360)
			.SetEase(Ease.OutExpo, 1f, 5f)
			.OnComplete(SpinComplete);

	    // The ticker and the sound switch to stop mode at once, while the wheel keeps easing for
	    // the full duration.
	    tickerController.OnSpinEnd();
	    soundManager.SpinnerStop();
	}

	/// <summary>
	/// Runs when the stop tween completes; it clears the auto-spin flag first, so input is unlocked
	/// before onWin runs.
	/// </summary>
	private void SpinComplete()
    {
	    isAutoSpinning = false;

	    onWin();
    }

    #endregion

    /// <summary>
    /// Finds the win item by id and returns its slice angle plus up to a quarter slice of jitter.
    /// With 8 items a slice is 45 degrees, so item 3 lands between 123.75 and 146.25. If no id
    /// matches, it logs an error and returns 0.
    /// </summary>
    private float GetWinItemDegree()
	{
		for (var i = 0; i < spinnerItems.Length; i++)
		{
			var item = spinnerItems[i];
			if (winItem.id == item.id)
			{
				var sliceSize = 360f / spinnerItems.Length;
				var itemAngle = sliceSize * i;
				var randomness = Random.Range(-sliceSize * 0.25f, sliceSize * 0.25f);
				return itemAngle + randomness;
			}
		}

		Debug.LogError("Failed to get rotation for winning spinner item.");
		return 0;
	}

	/// <summary>
	/// Picks the prefab that matches the item count; any count other than 5, 6 or 8 logs an error
	/// and keeps the 8 prefab.
	/// </summary>
	private void CreateSlice(int position, SpinnerItem[] spinnerItems)
	{
		GameObject slicePrefab = slicePrefab8x;
		switch (spinnerItems.Length)
		{
			case 5:
                slicePrefab = slicePrefab5x;
                break;
            case 6:
                slicePrefab = slicePrefab6x;
                break;
            case 8:
                slicePrefab = slicePrefab8x;
                break;
            default:
				Debug.LogError("Tried to instansiate a slice that did not have a predefined prefab for its size!");
				break;
		}

		var sliceObject = Instantiate(slicePrefab, Vector3.zero, Quaternion.identity);
		var sliceController = sliceObject.GetComponent<SliceController>();
		sliceController.Init(position, spinnerItems.Length, spinnerItems[position].text, spinnerItems[position].type);

		// worldPositionStays false keeps the prefab's local layout under the spinner instead of
		// its world spot.
		sliceObject.transform.SetParent(this.transform, false);

		// If several items have type 1, the last one created wins.
		if (spinnerItems[position].type == 1)
		{
			//Store hint slice visual item to animate after spin if user gets hint
			hintIcon = sliceController.icon;
			hintIconParent = sliceObject.transform;
		}
	}
}
