using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace QuateVia
{
	/// <summary>
	/// Base of the components that run a module scene (player selector, player manager, level
	/// selector, the trial games).
	/// </summary>
	public class GameModule : MonoBehaviour
	{
		/// <summary>
		/// The module of the loaded scene, or null when there is none.
		/// </summary>
		public static GameModule FindModule()
		{
			return FindObjectOfType<GameModule>();
		}

		public static T FindModule<T>() where T : GameModule
		{
			return FindObjectOfType<T>();
		}

		/// <summary>
		/// Called before the module is left; returns false to stay in the module.
		/// </summary>
		public virtual bool ExitModule()
		{
			return true;
		}

		/// <summary>
		/// Copies the entry model into the list: a button named and labelled with the text, which
		/// calls onClick.
		/// </summary>
		protected GameObject CreateListEntry(GameObject model, Transform list, string text, UnityAction onClick)
		{
			GameObject entry = Instantiate(model);
			entry.name = text;
			entry.transform.SetParent(list, false);
			entry.GetComponentInChildren<TMP_Text>(true).text = text;
			entry.GetComponent<Button>().onClick.AddListener(onClick);
			return entry;
		}
	}
}
