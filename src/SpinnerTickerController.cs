/*
 * Animates the pointer flap that ticks against the wheel. During a spin, OnSpinStart runs an
 * endless 0.05 s flutter between the 30 and 45 degree positions until OnSpinEnd kills it. After
 * that, each contact with a new collider kicks the flap and asks the sound manager for a tick.
 * SetDirection mirrors the angles for right spins.
 */
using UnityEngine;
using DG.Tweening;

public class SpinnerTickerController : MonoBehaviour
{
    private Collider2D lastCollision;

    private bool spinning = false;

    private bool right = false;

    public SpinnerSoundManager soundManager;

    public void Tick(bool rightSpin)
    {
	    var kickAngle = -45f;

		if (right)
		{
			kickAngle = Mathf.Abs(kickAngle);
		}

		// Killing first stops a kick still in flight from fighting the new one.
		transform.DOKill(false);
		transform.DORotate(new Vector3(0, 0, kickAngle), 0.2f).OnComplete(Fall); 
	    soundManager.SpinnerTick();
    }

    private void Fall()
    {
	    transform.DORotate(new Vector3(0, 0, 0), 0.1f);
    }

    public void OnSpinStart()
    {
	    transform.transform.DOKill(false);
	    // Always -30 here; direction takes effect from SmallFall on.
	    transform.transform.DORotate(new Vector3(0, 0, -30), 0.1f).OnComplete(SmallFall);
	    spinning = true;
    }

    private void SmallTick()
    {
		var kickAngle = -45f;

		if (right)
		{
			kickAngle = Mathf.Abs(kickAngle);
		}

		transform.DORotate(new Vector3(0, 0, kickAngle), 0.05f).OnComplete(SmallFall); 
    }

    private void SmallFall()
    {
		var fallAngle = -30f;

		if (right)
		{
			fallAngle = Mathf.Abs(fallAngle);
		}

		transform.DORotate(new Vector3(0, 0, fallAngle), 0.05f).OnComplete(SmallTick);
    }

    public void OnSpinEnd()
    {
	    transform.transform.DOKill(false);
		transform.transform.DORotate(new Vector3(0, 0, 0), 0.1f);

	    spinning = false;
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
		if (spinning)
		{
			return;
		}

		// Repeated contacts with the same collider tick only once; SetDirection clears this
		// memory.
		if (collision.collider != lastCollision)
        {
            lastCollision = collision.collider;
            Tick(false);
        }
    }

    public void SetDirection(bool right)
    {
		this.right = right;
        lastCollision = null;
    }
}
