using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// The digging ground: the block grid and the cell under the avatar.
	/// </summary>
	public class Blocks : MonoBehaviour
	{
		[SerializeField]
		private BlockGrid grid = new BlockGrid();

		[SerializeField]
		private Color itemBlockColor = Color.white;

		public BlockGrid Grid
		{
			get { return grid; }
		}

		public Color ItemBlockColor
		{
			get { return itemBlockColor; }
		}

		/// <summary>
		/// The cell under the avatar.
		/// </summary>
		public BlockGrid.Coordinate Center { get; set; }

		/// <summary>
		/// Returns the first block of the type in the block group, or null.
		/// </summary>
		public T GetBlock<T>(Transform blockGroup) where T : Block
		{
			for (int i = 0; i < blockGroup.childCount; i++)
			{
				T block = blockGroup.GetChild(i).GetComponent<T>();
				if (block != null)
				{
					return block;
				}
			}
			return null;
		}
	}
}
