/*
 * Stores a reference resolution and a width-or-height match weight for a canvas, exposed as plain
 * properties; nothing in this class applies either value.
 */
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Canvas))]
    [AddComponentMenu("Layout/Reference Resolution", 101)]
    public class ReferenceResolution : UIBehaviour
    {
        [SerializeField]
        protected Vector2 m_Resolution = new Vector2(2048, 1536);

        /// <summary>
        /// The Range attribute limits inspector edits to 0 through 1; the setter below stores any
        /// value unchecked.
        /// </summary>
        [Range(0f, 1f)]
        [SerializeField]
        protected float m_MatchWidthOrHeight = 0.5f;

        public Vector2 resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }
        public float matchWidthOrHeight
        {
            get { return m_MatchWidthOrHeight; }
            set { m_MatchWidthOrHeight = value; }
        }

        protected ReferenceResolution()
        {}
    }
}
