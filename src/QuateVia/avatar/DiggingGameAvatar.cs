using System.Collections;
using QuateVia.ingame.digging;
using UnityEngine;

namespace QuateVia.avatar
{
	/// <summary>
	/// Animations of the avatar in the digging game, each run as a coroutine that lasts its
	/// duration: the model's animator plays the state of the same name, the model faces the way of
	/// the step, and while digging or hitting, dust of the block's colour flies where the tool
	/// meets the block. The avatar returns to the Idle state at the end.
	/// </summary>
	public class DiggingGameAvatar : PlayerAvatar
	{
		[SerializeField]
		private SpriteRenderer dust;

		[SerializeField]
		private Color dirtColor = new Color(0.5f, 0.35f, 0.2f);

		[SerializeField]
		private float hitDuration = 0.5f;

		protected override void Awake()
		{
			base.Awake();
			dust.enabled = false;
		}

		/// <summary>
		/// Strikes the block group beside or below the avatar, whose width places the dust at its
		/// edge.
		/// </summary>
		public IEnumerator HitObstacle(Transform blockGroup, float blockWidth, Color color)
		{
			Vector3 towards = blockGroup.position - transform.position;
			DigStep direction = Mathf.Abs(towards.x) > Mathf.Abs(towards.y) ? (towards.x < 0 ? DigStep.Left : DigStep.Right) : DigStep.Down;
			return Animate("Hit", direction, hitDuration, blockWidth / 2f, color);
		}

		public IEnumerator DigDirt(DigStep direction, float duration, float distance)
		{
			return Animate("DigDirt", direction, duration, distance / 2f, dirtColor);
		}

		public IEnumerator DigRock(Transform blockGroup, DigStep direction, float duration, float distance, Color rockColor)
		{
			return Animate("DigRock", direction, duration, distance / 2f, rockColor);
		}

		public IEnumerator Walk(DigStep direction, float duration)
		{
			return Animate("Walk", direction, duration, 0f, dirtColor);
		}

		/// <summary>
		/// With a reach of 0 no dust is shown.
		/// </summary>
		private IEnumerator Animate(string state, DigStep direction, float duration, float reach, Color dustColor)
		{
			Animator animator = ModelInstance.GetComponent<Animator>();
			Vector3 facing = ModelInstance.transform.localScale;
			if (direction != DigStep.Down)
			{
				facing.x = Mathf.Abs(facing.x) * (direction == DigStep.Left ? -1f : 1f);
				ModelInstance.transform.localScale = facing;
			}
			animator.Play(state);
			dust.enabled = reach > 0f;
			dust.color = dustColor;
			dust.transform.localPosition = (direction == DigStep.Down ? new Vector3(0f, -1f, 0f) : new Vector3(facing.x < 0 ? -1f : 1f, 0f, 0f)) * reach;
			yield return new WaitForSeconds(duration);
			dust.enabled = false;
			animator.Play("Idle");
		}
	}
}
