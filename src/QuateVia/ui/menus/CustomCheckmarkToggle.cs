using UnityEngine;
using UnityEngine.UI;

namespace QuateVia.ui.menus
{
	/// <summary>
	/// A toggle that can also show a third, "mixed" checkmark (some of the selected items have the
	/// value, some do not).
	/// </summary>
	public class CustomCheckmarkToggle : Toggle
	{
		public GameObject mixedCheckmark;

		private bool showMixedValue;

		/// <summary>
		/// Shows the mixed checkmark; used while isOn is false.
		/// </summary>
		public bool ShowMixedValue
		{
			get { return showMixedValue; }
			set
			{
				showMixedValue = value;
				mixedCheckmark.SetActive(value);
			}
		}
	}
}
