/*
 * One hint word's image, text and whether it is already found.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace QuateVia.ingame.freestyleforming
{
	public class HintWord : MonoBehaviour
	{
		public bool isKnown { get; set; }
		public Image image;
		public TMP_Text text;
	}
}
