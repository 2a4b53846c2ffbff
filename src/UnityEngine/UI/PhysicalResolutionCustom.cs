using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Sets the canvas scale so that one UI unit equals one of the chosen physical units.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Canvas))]
    [AddComponentMenu("Layout/Physical Resolution (Custom)", 102)]
    public class PhysicalResolutionCustom : UIBehaviour
    {
        public enum Unit
        {
            Centimeters,
            Millimeters,
            Inches,
            Points,
            Picas
        }

        private Canvas m_Canvas;

        [SerializeField] protected Unit m_Unit = Unit.Points;

        [SerializeField] protected float m_DefaultDPI = 96f;

        public Unit unit { get { return m_Unit; } set { m_Unit = value; m_PrevDpi = -1; } }
        public float defaultDPI { get { return m_DefaultDPI; } set { m_DefaultDPI = value; m_PrevDpi = -1; } }

        /// <summary>
        /// Starts at -1, which no real DPI reading can match, so the first call always applies a
        /// scale; the setters put it back to -1.
        /// </summary>
        private float m_PrevDpi = -1;

        protected PhysicalResolutionCustom()
        { }

        protected override void OnEnable()
        {
            m_Canvas = GetComponent<Canvas>();
            SetScaleFactor();
        }

        protected virtual void Update()
        {
            SetScaleFactor();
        }

        protected virtual void SetScaleFactor()
        {
            float curDpi = ScreenDPI.DPI;
            // Recomputes only when the DPI, the unit or the default DPI changes, even though this
            // runs every frame.
            if (m_Canvas == null || curDpi == m_PrevDpi)
                return;

            m_PrevDpi = curDpi;

            // fall back to the default DPI if "curDpi" is zero
            float screenDPI = curDpi == 0 ? m_DefaultDPI : curDpi;

            float newScaleFactor = 1f;
            switch (m_Unit)
            {
                case Unit.Centimeters: newScaleFactor = screenDPI / 2.54f; break; // inches to centimeters
                case Unit.Millimeters: newScaleFactor = screenDPI / 25.4f; break; // inches to millimeters
                case Unit.Inches: newScaleFactor = screenDPI / 1f; break; // stay with inches
                // For example, 144 DPI with points gives 144 / 72 = 2.
                case Unit.Points: newScaleFactor = screenDPI / 72f; break; // inches to points
                case Unit.Picas: newScaleFactor = screenDPI / 6f; break; // inches to picas
            }

            m_Canvas.scaleFactor = newScaleFactor;
        }
    }
}
