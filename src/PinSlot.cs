using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A single slot in the code row.
/// </summary>
public class PinSlot : MonoBehaviour
{
    /// <summary>
    /// The image used to display the pin element.
    /// </summary>
    public Image image;
    public TMP_Text text;

    /// <summary>
    /// The number associated with this pin element.
    /// </summary>
    public int code { get; set; }
}
