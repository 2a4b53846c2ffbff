using UnityEngine;

/// <summary>
/// The min and max values are read-only and fixed at declaration.
/// </summary>
[System.Serializable]
public class MinMaxSliderAttribute : PropertyAttribute
{
    public readonly float max;

    public readonly float min;

    // Attribute used to make a float or int variable in a script be restricted to a specific minimum and maximum value
    public MinMaxSliderAttribute(float min, float max)
    {
        this.min = min;
        this.max = max;
    }
}
