using UnityEngine;

namespace Syreza
{
	/// <summary>
	/// Plays the hint button's burst a moment after a hint has arrived there.
	/// </summary>
	public class HintButtonParticleController : MonoBehaviour
	{
		[SerializeField]
		ParticleSystem particles;
		[SerializeField]
		float delay = 0.1f;

		public void PlayParticlesWithDelay()
		{
			Invoke("PlayParticles", delay);
		}

		void PlayParticles()
		{
			particles.Play();
		}
	}
}
