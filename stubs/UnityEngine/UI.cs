// Stand-in for the Unity engine: UnityEngine.UI. Written from the game's calls, not from Unity's code. Nothing is drawn; the components keep
// their values and raise their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color colorValue = Color.white;
		public virtual Color color { get { return colorValue; } set { colorValue = value; } }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		bool interactableValue = true;
		Image imageValue;

		public bool interactable { get { return interactableValue; } set { interactableValue = value; } }

		/// <summary>The target graphic; unless set, the Image on the same object.</summary>
		public Image image { get { return imageValue ? imageValue : GetComponent<Image>(); } set { imageValue = value; } }

		/// <summary>Interactable, and no CanvasGroup above forbids interaction (up to one that
		/// ignores its parent groups).</summary>
		public bool IsInteractable()
		{
			if (!interactableValue) return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				bool top = false;
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					top |= g.ignoreParentGroups;
				}
				if (top) break;
			}
			return true;
		}
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent clicked = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		ToggleGroup groupValue;
		ToggleEvent changed = new ToggleEvent();

		public ToggleEvent onValueChanged { get { return changed; } set { changed = value; } }

		public bool isOn
		{
			get { return on; }
			set
			{
				// This stub has no allowSwitchOff, so switching off the last on toggle of an
				// active group is always refused; Unity refuses it only while allowSwitchOff is
				// false.
				if (groupValue && groupValue.IsActive() && IsActive() && !value && !groupValue.AnyOtherOn(this)) value = true;
				if (on == value) return;
				on = value;
				if (on && groupValue && IsActive()) groupValue.TurnOthersOff(this);
				changed.Invoke(on);
			}
		}

		public ToggleGroup group
		{
			get { return groupValue; }
			set
			{
				groupValue = value;
				if (value && on && IsActive()) value.TurnOthersOff(this);
			}
		}
	}

	/// <summary>Switching one of its toggles on turns the others off. Its toggles are the active
	/// ones whose group it is.</summary>
	public class ToggleGroup : UIBehaviour
	{
		List<Toggle> Toggles()
		{
			List<Toggle> list = new List<Toggle>();
			foreach (Object o in Engine.LiveObjects(typeof(Toggle))) if (((Toggle)o).group == this) list.Add((Toggle)o);
			return list;
		}

		internal bool AnyOtherOn(Toggle t) => Toggles().Exists(o => o != t && o.isOn);

		internal void TurnOthersOff(Toggle t)
		{
			foreach (Toggle o in Toggles()) if (o != t && o.isOn) o.isOn = false;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float min, max = 1f, val;
		SliderEvent changed = new SliderEvent();

		public SliderEvent onValueChanged { get { return changed; } set { changed = value; } }
		public float minValue { get { return min; } set { min = value; Set(val); } }
		public float maxValue { get { return max; } set { max = value; Set(val); } }
		public float value { get { return val; } set { Set(value); } }

		void Set(float v)
		{
			v = Mathf.Clamp(v, min, max);
			if (v == val) return;
			val = v;
			changed.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		float val;
		public float value { get { return val; } set { val = Mathf.Clamp01(value); } }
	}

	public class ScrollRect : UIBehaviour
	{
		public float verticalNormalizedPosition { get; set; }
		/// <summary>
		/// Empty in this stub; Unity's stops the current scroll velocity.
		/// </summary>
		public void StopMovement() { }
	}

	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight { get; set; } = -1f;
		public float minHeight { get; set; } = -1f;
	}
}
