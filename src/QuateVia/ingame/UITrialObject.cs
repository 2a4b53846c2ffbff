using UnityEngine.UI;

namespace QuateVia.ingame
{
	/// <summary>
	/// A trial object that is a UI button.
	/// </summary>
	public class UITrialObject : BaseTrialObject
	{
		public Selectable selectable;

		public Image itemBackground;
	}
}
