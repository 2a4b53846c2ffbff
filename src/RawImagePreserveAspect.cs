using UnityEngine;
using UnityEngine.UI;

/// <summary>
///This script aligns the attached RAW image to fit with specified area without skewing it.
/// </summary>
[RequireComponent(typeof(RawImage))]
public class RawImagePreserveAspect : MonoBehaviour
{
    [Tooltip("Area that defines the dimensions we need to fit in. Should be the parent!")]
    public RectTransform fitIntoArea;

    /// <summary>
    /// The fit area is measured only once, in Start, so later resizing of the area does not feed
    /// back into the fit.
    /// </summary>
    Rect originalArea;

    [Tooltip("If true, the area above is resized to fit the content, with optional padding.")]
    public bool resizeAreaToContent;
    [System.Serializable]
    public struct Padding
    {
        public float top;
        public float bottom;
        public float left;
        public float right;
    }

    public Padding padding;

    // this is edge-case safety
    bool readyToFit = false;

    /// <summary>
    /// Fitting waits for Start, because OnEnable runs first and originalArea is not set at that
    /// point.
    /// </summary>
    void Start()
    {
        if (fitIntoArea)
        {
            // CRUCIAL FOR RE-SIZING. This is so we get the correct area
            // of the "fitting are" at the very beginning of the play mode
            originalArea = fitIntoArea.rect;
        }

        readyToFit = true;
        PerformFit();
    }

    void OnEnable()
    {
        PerformFit();
    }

    void PerformFit()
    {
        RectTransform trans = GetComponent<RectTransform>();

        if (!readyToFit || !trans || !fitIntoArea)
            return;

        // fix a bug with re-sizing a fit area
        // sets the correct area
        Rect fitArea = originalArea;

        RawImage img = GetComponent<RawImage>();
        if (img == null || img.texture == null)
            return;

        float width = img.texture.width;
        float height = img.texture.height;

        // set anchors
        trans.anchorMin = new Vector2(0.5f, 0.5f);
        trans.anchorMax = new Vector2(0.5f, 0.5f);
        // The image is first sized to its texture pixels, and scale does the fitting.
        trans.sizeDelta = new Vector2(width, height);

        

        // For example, a 400x300 area with a 800x400 texture gives ratios 0.5 and 0.75. The
        // smaller one, 0.5, is used, producing 400x200 on screen.
        float ratioW = fitArea.width / width;
        float ratioH = fitArea.height / height;

        // IT IS VERY CRITICAL TO USE MINIMUM!
        // If we use maximum we will get incorrect results that will increase by each successive call
        float scale = Mathf.Min(ratioW, ratioH);

        trans.localScale = new Vector3(scale, scale, scale);

        // Stretch area too if that option is enabled
        if (resizeAreaToContent)
        {
            Rect rect = trans.rect;
            rect.x *= scale;
            rect.y *= scale;

            rect.width *= scale;
            rect.height *= scale;

            fitIntoArea.anchorMin = new Vector2(0.5f, 0.5f);
            fitIntoArea.anchorMax = new Vector2(0.5f, 0.5f);
            // The area is centred on its anchors and sized to the scaled image plus padding on
            // each side.
            fitIntoArea.offsetMin = new Vector2(-rect.width / 2 - padding.left, -rect.height / 2 - padding.bottom);
            fitIntoArea.offsetMax = new Vector2(rect.width / 2 + padding.right, rect.height / 2 + padding.top);
        }
    }
}
