using System;
using UnityEngine;

namespace QuateVia.ingame.digging
{
	/// <summary>
	/// The grid of block cells: rows grow downwards, columns to the right.
	/// </summary>
	[Serializable]
	public class BlockGrid
	{
		public struct Coordinate
		{
			public int row;

			public int column;

			public Coordinate(int row, int column)
			{
				this.row = row;
				this.column = column;
			}
		}

		[SerializeField]
		private Vector2 blockSize;

		/// <summary>
		/// World size of one block.
		/// </summary>
		public Vector2 BlockSize
		{
			get { return blockSize; }
		}
	}
}
