using System.Collections.Generic;
using QuateVia.ui.menus;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

#if ENABLE_NATIVE_PLUGINS && (UNITY_IOS || UNITY_ANDROID)
using NativeNavigatorWithLocPlugin;
#endif

namespace QuateVia.ui.menus
{
	public class ProgressBarUI : MonoBehaviour
	{
		public TextMeshProUGUI title;
		public Slider slider;
		public TextMeshProUGUI sliderProgressText;
		public GameObject inderterminateProgressIcon;
		public TextMeshProUGUI inderterminateProgressText;
	}

	public class ProgressDialogUI : MonoBehaviour
	{
		public GameObject progressBarPrefab;
		public Button stopButton;

		[SerializeField] private CanvasGroup canvasGroup;

		// this is a shared dialog which should only be used from the main thread
		private static ProgressDialogUI dialogInstance;
		const string PREFAB_NAME = "ProgressDialogCanvas"; // let's not use a full path because above that diectory resides a non-player specific prefab

		// this is a list of active progress bars
		[SerializeField] List<ProgressBarUI> bars = new List<ProgressBarUI>();

		// this is a shared array which can be modified/filled/cleared from any thread
		private static volatile List<ProgressParams> progressItems = new List<ProgressParams>();
		bool updateSize = false;

		public bool Disabled { get; set; } = false;

		public static bool progressDialogVisible { get { return dialogInstance != null && dialogInstance.gameObject.activeInHierarchy; } }

		public class ProgressParams
		{
			public string name;
			public bool indeterminate;
			public float maxSteps;
			public float currentStep;
			public string progressText;
			public bool showPercentage;
			public bool allowCancel;
			public bool hide;

			public ProgressParams(string name, float currentProgress = 0.0f, float maxSteps = 1.0f, bool showPercentage = true, string progressText = null)
			{
				this.name = name;
				this.currentStep = currentProgress;
				this.maxSteps = maxSteps;
				this.indeterminate = maxSteps <= 0.0f;
				this.progressText = progressText;
				this.showPercentage = showPercentage;
			}
		}

		private void Awake()
		{
			dialogInstance = this;
		}

		private void OnDestroy()
		{
			dialogInstance = null;
		}
		
		private void LateUpdate()
		{
			if (Disabled)
			{
				gameObject.SetActive(false);
			}
		}

		private void Update()
		{
			lock (progressItems)
			{
				// try to update the UI based on the event information
				for (int i = progressItems.Count - 1; i >= 0; i--)
				{
					var item = progressItems[i];
					if (item.hide)
					{
						HideBar(item);
					}
					else
					{

					}
				}
			}

			if (updateSize)
			{
				UpdateSize();
			}

			GInput.SendEscapeHandlerToTop(OnEscPressed);
		}

		private void OnEnable()
		{
			Disabled = false;
			if (bars.Count <= 0)
			{
				GetComponentsInChildren<ProgressBarUI>(bars);
			}
			GUIHandler.GrayScaleEnabled = true;

			GInput.OnEscapePressedEvent += OnEscPressed;
		}

		private void OnDisable()
		{
			GUIHandler.GrayScaleEnabled = false;

			GInput.OnEscapePressedEvent -= OnEscPressed;
		}

		private void UpdateSize()
		{
			// the bars in use are shown again, also those an earlier hide disabled
			for (int i = 0; i < progressItems.Count && i < bars.Count; i++)
			{
				bars[i].gameObject.SetActive(true);
			}

			if (bars.Count > progressItems.Count)
			{
				// disable the unnecessary items
				for (int i = progressItems.Count; i < bars.Count; i++)
				{
					bars[i].gameObject.SetActive(false);
				}
			}

			if (progressItems.Count > bars.Count)
			{
				// we need more bars
				var newProgressBar = Instantiate(progressBarPrefab);
				newProgressBar.transform.SetParent(transform, false);
				bars.Add(newProgressBar.GetComponent<ProgressBarUI>());
			}
		}

		void HideBar(ProgressParams progressParams)
		{
			lock (progressItems)
			{
				progressItems.Remove(progressParams);
				if (progressItems.Count <= 0)
				{
					Disabled = true;
				}
				updateSize = true;
			}
		}

		public void HideAll()
		{
			lock (progressItems)
			{
				progressItems.Clear();
			}

			Disabled = true;
		}

		public void SetParams(ProgressParams progressParams)
		{
			lock (progressItems)
			{
				for (int i = 0; i < progressItems.Count; i++)
				{
					var item = progressItems[i];
					if (item.name == progressParams.name)
					{
						progressItems[i] = progressParams;
						return;
					}
				}

				if (!progressParams.hide)
				{
					progressItems.Add(progressParams);
					updateSize = true;
				}
				else
				{

				}
			}
		}

        public void UpdateProgress(ProgressUpdate update)
        {
            // for now just update the first bar
            if (bars.Count > 0)
            {
                var bar = bars[0];
                bar.title.text = update.title;
                #if ENABLE_NATIVE_PLUGINS && (UNITY_IOS || UNITY_ANDROID)
                NativeNavigatorWithLoc.ShowSplash(update.sliderText);
                #endif
                bar.sliderProgressText.text = update.sliderText;
                bar.inderterminateProgressText.text = update.sliderText;
                bar.slider.value = update.progress;
                bar.slider.gameObject.SetActive(!update.indeterminate);
                bar.inderterminateProgressIcon.SetActive(update.indeterminate);
                stopButton.gameObject.SetActive(update.allowCancel);
            }
        }

        public void UpdateTitle(string newTitle)
        {
            bars[0].title.text = newTitle;
        }

        internal bool allowCancel;
		public DefaultDelegate cancelListener;
		public void Cancel()
		{
			gameObject.SetActive(false);
			if (cancelListener != null) cancelListener();
		}

		/// <summary>
		/// Shows the progress dialog only on the main thread.
		/// </summary>
		/// <param name="title">The visible title of the progress dialog.</param>
		/// <param name="indeterminate">If true, the progress bar is running indeterminately.</param>
		/// <param name="allowCancel">If true, the cancel button is enabled.</param>
		/// <returns>The instance of the progress dialog.</returns>
		public static ProgressDialogUI ShowProgressDialog(string title, bool indeterminate, bool allowCancel = false)
		{
			var progressParams = new ProgressParams("ProgressDialog", 0f, 1f, true);
			var progressUpdate = new ProgressUpdate(title, null, 0f, indeterminate, allowCancel);
			if (dialogInstance == null)
			{
				var dialogInstanceObject = Instantiate(Resources.Load(PREFAB_NAME)) as GameObject;
				dialogInstance = dialogInstanceObject.GetComponent<ProgressDialogUI>();
			}
			else
			{
				dialogInstance.gameObject.SetActive(true);
			}
			
			dialogInstance.SetParams(progressParams);

            dialogInstance.UpdateProgress(progressUpdate);

			dialogInstance.allowCancel = allowCancel;

		    dialogInstance.transform.SetAsLastSibling();

            return dialogInstance;
		}

		public static void CloseProgressDialog()
		{
			if (dialogInstance != null)
            {
                dialogInstance.gameObject.SetActive(false);
            }
		}

		static bool OnEscPressed()
		{
			return true;
		}

		internal static void HideDialog()
		{
			if (dialogInstance != null)
			{
				dialogInstance.canvasGroup.alpha = 0;
				dialogInstance.canvasGroup.blocksRaycasts = false;
				dialogInstance.canvasGroup.interactable = false;
			}
		}

		internal static void RestoreDialog()
		{
			if (dialogInstance != null)
			{
				dialogInstance.canvasGroup.alpha = 1f;
				dialogInstance.canvasGroup.blocksRaycasts = true;
				dialogInstance.canvasGroup.interactable = true;
			}
		}
    }
}
