using System;
using UnityEngine;

namespace QuateVia.playerselector
{
	/// <summary>
	/// Shakes the object sideways once each time the component is enabled, then disables itself.
	/// </summary>
	public class Shake : MonoBehaviour
	{
		[SerializeField]
		private float duration = 0.5f;
		[SerializeField]
		private float distance = 10f;
		[SerializeField]
		private float shakesPerSecond = 20f;

		private Vector3 startPosition;
		private float elapsed;

		private void OnEnable()
		{
			startPosition = transform.localPosition;
			elapsed = 0f;
		}

		private void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed >= duration)
			{
				enabled = false;
				return;
			}

			// The swing fades out linearly over the duration.
			float offset = distance * (1f - elapsed / duration) * (float)Math.Sin(elapsed * shakesPerSecond * 2f * Math.PI);
			transform.localPosition = startPosition + new Vector3(offset, 0f, 0f);
		}

		private void OnDisable()
		{
			transform.localPosition = startPosition;
		}
	}
}
