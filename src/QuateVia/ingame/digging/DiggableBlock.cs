using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// A block that is dug away: its digging is shown as the progress goes from 0 to 1, and then it
	/// is dug.
	/// </summary>
	public class DiggableBlock : SpriteBlock
	{
		private Vector3 fullScale;

		public bool IsDigged { get; set; }

		public DigStep DiggingDirection { get; set; }

		private void Awake()
		{
			fullScale = transform.localScale;
		}

		/// <summary>
		/// 0 at the start of the digging, 1 at its end. The block shrinks along the digging
		/// direction and fades out as it goes; at 1 it is gone.
		/// </summary>
		public float DiggingProgress
		{
			set
			{
				float left = 1f - Mathf.Clamp01(value);
				Vector3 scale = fullScale;
				if (DiggingDirection == DigStep.Down)
				{
					scale.y *= left;
				}
				else
				{
					scale.x *= left;
				}
				transform.localScale = scale;
				Color color = CurrentRenderer.color;
				color.a = left;
				CurrentRenderer.color = color;
				CurrentRenderer.enabled = left > 0f;
				IsDigged = IsDigged || left <= 0f;
			}
		}
	}
}
