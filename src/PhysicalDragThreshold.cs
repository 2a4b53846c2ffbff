/*
 * Converts a drag threshold in centimeters to pixels using the screen DPI and writes it to the
 * EventSystem's pixel threshold, on Start and on every set of the property.
 */
using Candlelight;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class PhysicalDragThreshold : MonoBehaviour
{
	[SerializeField]
	private EventSystem eventSystem;

	[PropertyBackingField("DragThresholdCM", typeof(RangeAttribute), 0f, 2f)]
	[SerializeField]
	private float _dragThresholdCM = 0.5f;

	private const float inchToCm = 2.54f;

	public float DragThresholdCM
	{
		get
		{
			return _dragThresholdCM;
		}
		set
		{
			_dragThresholdCM = value;
			SetDragThreshold();
		}
	}

	private void SetDragThreshold()
	{
		if (eventSystem != null)
		{
			// Example: 0.5 cm at 254 DPI gives 0.5 * 254 / 2.54 = 50 pixels; the int cast
			// truncates any fraction.
			eventSystem.pixelDragThreshold = (int)(_dragThresholdCM * ScreenDPI.DPI / inchToCm);
		}
	}

	private void Start()
	{
		if (eventSystem == null)
		{
			eventSystem = GetComponent<EventSystem>();
		}
		SetDragThreshold();
	}
}
