/*
 * Each frame sets the layout's preferred height to the text height plus 2, capped at maxHeight and
 * never below minHeight: 700 becomes 600.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextHeightFitter : MonoBehaviour
{
    public TextMeshProUGUI tmp;
    public LayoutElement layoutElement;
    public float maxHeight = 600;

    private void Update()
    {
        UpdateLayoutSize();
    }

    void UpdateLayoutSize()
    {
        float size = Mathf.Min(maxHeight, tmp.preferredHeight + 2);
        layoutElement.preferredHeight = Mathf.Max(layoutElement.minHeight, size);
    }
}
