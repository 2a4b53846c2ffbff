using QuateVia;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Sends an event when the rect transform dimension changes.
/// </summary>
public class RectTransformDimensionChangeListener : UIBehaviour
{
    /// <summary>
    /// Raised after the base handling, each time Unity reports a size change of this rect.
    /// </summary>
    public event DefaultDelegate DimensionsChangeEvent;

    protected override void OnRectTransformDimensionsChange()
    {
        base.OnRectTransformDimensionsChange();
        if (DimensionsChangeEvent != null) DimensionsChangeEvent();
    }
}
