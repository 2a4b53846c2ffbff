/*
 * Moves a digger one block group per step, combining block state, avatar animation, sounds and
 * scrolling of the scene. MoveThrough marks the group's background blocks dug and collects its
 * undug diggable blocks. It then calls Walk when nothing is left to dig and DigThrough otherwise.
 * Both shift ground.Center by one cell and run ProcessDiggingSteps, which tweens digging progress
 * and slides movableObjects by one block size. The isDigging and isWalking flags, exposed through
 * IsActive, stay set for the length of a step or an obstacle hit.
 */
using System.Collections;
using System.Collections.Generic;
using QuateVia.avatar;
using UnityEngine;
using Prime31.GoKitLite;

namespace QuateVia.ingame.digging
{
	/// <summary>
	///     Digger represents a both miner avatar and the wave of grass behind it that opens
	///     us this blockgroup by walking through the grass.
	/// </summary>
	public class BlockDigger : MonoBehaviour
	{

		/// <summary>
		/// Set during MoveThrough and HitObstacle; MoveThrough refuses to start while it is set.
		/// </summary>
		private bool isDigging = false;
		private bool isWalking = false;

		[SerializeField]
		private Transform[] movableObjects;

		[SerializeField]
		private GameObject[] backgroundObjects;

		[SerializeField]
		private bool invertMoving = false;

		[SerializeField]
		private Blocks ground;

		[SerializeField]
		private DiggingGameAvatar avatar;

		[SerializeField]
		private DiggingGameSounds sounds;

		/// <summary>
		/// Counts downward digs; once it is above one, DigThrough hides the background objects.
		/// </summary>
		private int digDepthCounter = 0;

		[SerializeField]
		private float diggingDuration = 2.0f;

		[SerializeField]
		private float walkingDuration = 1.0f;

		public bool IsActive
		{
			get { return isDigging || isWalking; }
		}

		public float DiggingDuration
		{
			get { return diggingDuration; }
		}

		private void Awake()
		{
		}

		/// <summary>
		/// Plays the clank, shakes the camera, reveals the rock in the group if there is one and
		/// waits for the avatar's obstacle animation; ground.Center is left unchanged.
		/// </summary>
		public IEnumerator HitObstacle(Transform blockGroup, DigStep direction)
		{
			isDigging = true;
			sounds.PlayClankSound();
			Camera.main.GetComponent<CameraShake>().Shake(0.5f);
			RockBlock rock = ground.GetBlock<RockBlock>(blockGroup);
			if (rock != null)
			{
				rock.IsVisible = true;
			}
			yield return StartCoroutine(avatar.HitObstacle(blockGroup, ground.Grid.BlockSize.x, ground.ItemBlockColor));
			isDigging = false;
		}

		private Vector3 GetWorldCoordinateOffset(DigStep direction)
		{
			// Scene objects move opposite to the digger: with a block size of (1, 1), Down gives
			// (0, 1, 0), Left (1, 0, 0) and Right (-1, 0, 0), and any other step gives zero.
			// invertMoving flips the sign.
			Vector3 worldPositionOffset = Vector3.zero;
			switch (direction)
			{
				case DigStep.Down:
					worldPositionOffset = new Vector3(0, ground.Grid.BlockSize.y, 0);
					break;
				case DigStep.Left:
					worldPositionOffset = new Vector3(ground.Grid.BlockSize.x, 0, 0);
					break;
				case DigStep.Right:
					worldPositionOffset = new Vector3(-ground.Grid.BlockSize.x, 0, 0);
					break;
			}

			if (invertMoving)
			{
				worldPositionOffset *= -1;
			}

			return worldPositionOffset;
		}

		/// <summary>
		///     Starts digging animation towards a certain digging direction.
		/// </summary>
		public IEnumerator MoveThrough(Transform blockGroup, DigStep direction, bool moveObjects = true)
		{
			if (isDigging)
			{
				Debug.LogError("Already digging!");
				yield break;
			}

			isDigging = true;

			SpriteBlock obstacleBlock = null;
			List<DiggableBlock> blocksToDig = new List<DiggableBlock>();

			// The first rock found becomes the obstacle even if it is already dug; only undug
			// diggable blocks get the direction and are dug.
			for (int i = 0; i < blockGroup.childCount; i++)
			{
				Block block = blockGroup.GetChild(i).GetComponent<Block>();
				if (block is BackgroundBlock)
				{
					((BackgroundBlock)block).IsDigged = true;
				}
				else
				{
					if (block is DiggableBlock)
					{
						DiggableBlock diggableBlock = (DiggableBlock)block;
						if (obstacleBlock == null && diggableBlock is RockBlock)
						{
							obstacleBlock = diggableBlock;
						}

						if (!diggableBlock.IsDigged)
						{
							diggableBlock.DiggingDirection = direction;
							blocksToDig.Add(diggableBlock);
						}
					}
				}
			}

			// The group's background block was just marked dug, which Walk requires; Walk throws
			// for Down.
			if (blocksToDig.Count == 0)
			{
				yield return StartCoroutine(Walk(blockGroup, direction, moveObjects));
			}
			else
			{
				yield return StartCoroutine(DigThrough(blockGroup, direction, blocksToDig, obstacleBlock, moveObjects));
			}

			isDigging = false;
		}

		private IEnumerator DigThrough(Transform blockGroup, DigStep direction, IList<DiggableBlock> blocksToDig, SpriteBlock obstacleBlock, bool moveObjects = true)
		{
			switch (direction)
			{
				case DigStep.Down:
					ground.Center = new BlockGrid.Coordinate(ground.Center.row + 1, ground.Center.column);
					digDepthCounter++;
					break;
				case DigStep.Left:
					ground.Center = new BlockGrid.Coordinate(ground.Center.row, ground.Center.column - 1);
					break;
				case DigStep.Right:
					ground.Center = new BlockGrid.Coordinate(ground.Center.row, ground.Center.column + 1);
					break;
			}

			Vector3 positionOffset = GetWorldCoordinateOffset(direction);

			List<Coroutine> routines = new List<Coroutine>();

			if (obstacleBlock == null)
			{
				routines.Add(StartCoroutine(sounds.PlayDirtDiggingSound(diggingDuration)));
				// The distance passed to the avatar is one block's width or height, the length of
				// the offset.
				routines.Add(StartCoroutine(avatar.DigDirt(direction, diggingDuration, positionOffset.magnitude)));
			}
			else
			{
				routines.Add(StartCoroutine(sounds.PlayRockDiggingSound(diggingDuration)));
				routines.Add(StartCoroutine(avatar.DigRock(blockGroup, direction, diggingDuration, positionOffset.magnitude, obstacleBlock.CurrentRenderer.color)));
			}

			// The sound and avatar coroutines run alongside the progress tween; each is then
			// awaited, so the step ends only when all have finished.
			yield return StartCoroutine(ProcessDiggingSteps(blocksToDig, positionOffset, diggingDuration, moveObjects));

			foreach (Coroutine routine in routines)
			{
				yield return routine;
			}

			// Hides the background objects once, on the second or a later down dig, while the
			// first of them is still active.
			if (direction == DigStep.Down && digDepthCounter > 1 && backgroundObjects[0].activeSelf)
			{
				foreach (GameObject backgroundObject in backgroundObjects)
				{
					backgroundObject.SetActive(false);
				}
			}
		}

		public IEnumerator Walk(Transform blockGroup, DigStep direction, bool moveObjects = true)
		{
			isWalking = true;

			BackgroundBlock block = ground.GetBlock<BackgroundBlock>(blockGroup);
			if (!block.IsDigged)
			{
				throw new System.InvalidOperationException("Unable to walk through a wall!");
			}

			switch (direction)
			{
				case DigStep.Down:
					throw new System.InvalidOperationException("Cannot walk downwards!");
				case DigStep.Left:
					ground.Center = new BlockGrid.Coordinate(ground.Center.row, ground.Center.column - 1);
					break;
				case DigStep.Right:
					ground.Center = new BlockGrid.Coordinate(ground.Center.row, ground.Center.column + 1);
					break;
			}

			// The avatar walk runs alongside the scroll and is awaited after it.
			Coroutine walkingRoutine = StartCoroutine(avatar.Walk(direction, walkingDuration));

			Vector3 positionOffset = GetWorldCoordinateOffset(direction);

			yield return StartCoroutine(ProcessDiggingSteps(null, positionOffset, walkingDuration, moveObjects));
			yield return walkingRoutine;
			isWalking = false;
		}

		private IEnumerator ProcessDiggingSteps(IList<DiggableBlock> blocksToDig, Vector3 positionOffset, float duration, bool moveObjects)
		{
			// Starting positions are captured once so each frame lerps from the same start instead
			// of accumulating; a Transform listed twice would make Add throw.
			Dictionary<Transform, Vector3> startingPositions = new Dictionary<Transform, Vector3>();
			foreach (Transform movableObject in movableObjects)
			{
				startingPositions.Add(movableObject, movableObject.position);
			}

			var stepHandler = new System.Action<Transform, float>((trans, step) => {
				if (blocksToDig != null)
				{
					for (int i = 0; i < blocksToDig.Count; i++)
					{
						blocksToDig[i].DiggingProgress = step;
					}
				}

				if (moveObjects)
				{
					foreach (Transform movable in movableObjects)
					{
						Vector3 startPosition = startingPositions[movable];
						// Example: a start of (2, 0, 0), an offset of (1, 0, 0) and a step of 0.5
						// give (2.5, 0, 0).
						movable.position = Vector3.Lerp(startPosition, startPosition + positionOffset, step);
					}
				}
			});
			// The tween is attached to this transform only to drive the callback; the loop checks
			// each frame until the tween stops.
			var tweenId = GoKitLite.instance.customAction(this.transform, duration, stepHandler).getId();
			while(GoKitLite.instance.isTweenActive(tweenId))
			{
				yield return null;
			}
		}
	}
}
