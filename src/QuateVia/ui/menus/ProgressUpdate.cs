/*
 * A plain value holder for one progress bar state: the constructor copies its five arguments,
 * unchecked, into public fields that stay writable afterwards.
 */
namespace QuateVia.ui.menus
{
	/// <summary>
	/// What a progress bar shows.
	/// </summary>
	public class ProgressUpdate
	{
		public string title;
		public string sliderText;
		public float progress;
		public bool indeterminate;
		public bool allowCancel;

		public ProgressUpdate(string title, string sliderText, float progress, bool indeterminate, bool allowCancel)
		{
			this.title = title;
			this.sliderText = sliderText;
			this.progress = progress;
			this.indeterminate = indeterminate;
			this.allowCancel = allowCancel;
		}
	}
}
