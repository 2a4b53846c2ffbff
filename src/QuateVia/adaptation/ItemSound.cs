using System.Collections.Generic;

namespace QuateVia.adaptation
{
	/// <summary>
	/// The recorded variants of one item sound, as sound resource paths.
	/// </summary>
	public class ItemSound
	{
		public List<string> variants = new List<string>();

		/// <summary>
		/// Picks one of the variants at random.
		/// </summary>
		public string GetRandomSound()
		{
			return variants[UnityEngine.Random.Range(0, variants.Count)];
		}
	}
}
