using TMPro;
using UnityEngine;

/// <summary>
/// A sort control of the player manager. Only one control at a time has a nonzero sort value.
/// </summary>
public class PlayerManagerSort : MonoBehaviour
{
	/// <summary>
	/// Stored as int in the player prefs.
	/// </summary>
	public enum SortField
	{
		None,
		PlayerName,
		PlayTime,
		CreationDate,
		LastPlayedDate,
		TotalCorrectPercentage,
		AlertLevel
	}

	public SortField sortField;

	/// <summary>
	/// The direction used when no saved direction exists: 1 ascending, -1 descending.
	/// </summary>
	public int defaultSortDirection = 1;

	public TMP_Text buttonText;

	/// <summary>
	/// The current direction: 1 ascending, -1 descending, 0 not sorting by this field.
	/// </summary>
	public int sortValue;

	public void SetSortValue(int value)
	{
		sortValue = value;
	}

	/// <summary>
	/// Sorts the player manager by this field: first in the default direction, then turning the
	/// direction on each further click.
	/// </summary>
	public void OnClick()
	{
		int direction = sortValue == 0 ? defaultSortDirection : -sortValue;
		FindObjectOfType<PlayerManager>().Sort(this, direction, buttonText.text);
	}
}
