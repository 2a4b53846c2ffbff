using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// Shakes the camera it is on: for the given time the camera jumps around its resting place
	/// by up to the magnitude, less as the time runs out, then returns to rest.
	/// </summary>
	public class CameraShake : MonoBehaviour
	{
		[SerializeField]
		private float magnitude = 0.2f;

		private float duration;

		private float timeLeft;

		private Vector3 restPosition;

		public bool IsShaking
		{
			get { return timeLeft > 0f; }
		}

		/// <summary>
		/// A shake during a shake lasts until the longer of the two ends.
		/// </summary>
		public void Shake(float duration)
		{
			if (!IsShaking)
			{
				restPosition = transform.localPosition;
			}
			if (duration > timeLeft)
			{
				this.duration = duration;
				timeLeft = duration;
			}
		}

		private void LateUpdate()
		{
			if (!IsShaking)
			{
				return;
			}
			timeLeft -= Time.deltaTime;
			float strength = magnitude * Mathf.Max(timeLeft, 0f) / duration;
			transform.localPosition = restPosition + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * strength;
		}
	}
}
