using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A particle burst shown on a game item. Nothing is drawn: each burst's position is kept.
/// </summary>
public class ItemParticles : MonoBehaviour
{
	/// <summary>
	/// The local positions of the bursts emitted so far, oldest first.
	/// </summary>
	public readonly List<Vector3> emittedPositions = new List<Vector3>();

	/// <summary>
	/// Emits one burst at the given local position.
	/// </summary>
	public void EmitParticles(Vector3 localPosition)
	{
		emittedPositions.Add(localPosition);
	}
}
