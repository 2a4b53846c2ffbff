/*
 * Lets the user choose a screen resolution, fullscreen mode and quality level, and confirms
 * resolution changes with a timed revert. OnShowMenu records the current resolution, fullscreen
 * state and quality as the revert point. When the resolution panel is active, it also lists
 * Screen.resolutions, largest first, as rows in a ToggleGroup whose listeners update selectedWidth
 * and selectedHeight. ApplySettings applies the choice; if the panel is active, it locks the menu
 * and shows confirmDialog with a 10-second countdown that LateUpdate runs. Accepting, reverting or
 * the countdown running out ends it, and hiding the menu while the dialog is up also reverts. On
 * mobile only quality can be changed.
 */
using System;
using System.Collections.Generic;
using QuateVia.files;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
// Resolution (and the quality as well) changing logic

namespace QuateVia.ui.menus
{
    public class ResolutionMenu : BaseMenu
    {
        public GameObject resolutionPanel;
        public RectTransform resolutionContents;
        public GameObject resolutionLinePrefab;
        public Color selectedResolutionColor = Color.white;
        public Slider qualitySlider;
        public Toggle fullScreenToggle;
        public Toggle optimalResolutionToggle;
        public Scrollbar resolutionScrollbar;
        public TextMeshProUGUI helpText;
        public GameObject confirmDialog;

        private ToggleGroup toggleGroup;
        private int selectedWidth;
        private int selectedHeight;

        /// <summary>
        /// The values captured in OnShowMenu that RevertResolution restores.
        /// </summary>
        private int previousWidth, previousHeight;
        private bool previousFullScreen;
        private int previousQualityLevel;
        /// <summary>
        /// A positive value is the seconds left before an automatic revert. A negative value means
        /// no countdown is running.
        /// </summary>
        private float revertTimer;
        private bool focusSelected;

        void Awake() {
            // Mobile hides the resolution list, shrinks the menu to 80% of its width and 70% of
            // its height, and shows only the quality help text.
            if (Game.IsMobile) {
                resolutionPanel.SetActive(false);
                Vector2 sizeDelta = this.GetComponent<RectTransform>().sizeDelta;
                this.GetComponent<RectTransform>().sizeDelta = new Vector2(sizeDelta.x * 0.8f, sizeDelta.y * 0.7f);
                helpText.SetText(Language.Get("graphicsSettings_HelpTextQuality"));
            } else {
                helpText.SetText(Language.Get("graphicsSettings_HelpTextResolution") + "\n\n" + Language.Get("graphicsSettings_HelpTextQuality"));
            }

            // Always hidden, though ApplySettings still saves its value to UseOptimalResolution.
            optimalResolutionToggle.gameObject.SetActive(false);
        }

        internal override void OnShowMenu()
        {
            base.OnShowMenu();

            // Rows are destroyed immediately and back to front, so child indices match the new
            // resolutionList at once; SelectResolution depends on child i being row i.
            for (int i = resolutionContents.childCount - 1; i >= 0; --i)
                DestroyImmediate(resolutionContents.GetChild(i).gameObject);

            resolutionList.Clear();

            // Cancels any countdown left from an earlier showing.
            revertTimer = -1f;
            // The selection starts at the current size, so applying without picking a row keeps
            // the resolution.
            selectedWidth = Screen.width;
            selectedHeight = Screen.height;
            previousWidth = selectedWidth;
            previousHeight = selectedHeight;
            previousFullScreen = Screen.fullScreen;

            optimalResolutionToggle.isOn = LocalSettingsManager.Instance.UseOptimalResolution;

            qualitySlider.minValue = 0;
            // The slider covers every quality level index. For example, six quality names give a
            // range of 0 to 5.
            qualitySlider.maxValue = QualitySettings.names.Length - 1;
            qualitySlider.value = QualitySettings.GetQualityLevel();
            previousQualityLevel = (int)qualitySlider.value;

            // On mobile this stops here, so resolutionList stays empty and no rows are built.
            if (!resolutionPanel.activeSelf) return;

            fullScreenToggle.isOn = Screen.fullScreen;

            toggleGroup = resolutionContents.GetComponent<ToggleGroup>();

            foreach(Resolution r in Screen.resolutions)
                resolutionList.Add(r);

            // Sorts by width, largest first, then by height for equal widths: 1280x720, 1920x1080
            // and 1920x1200 become 1920x1200, 1920x1080, 1280x720. Equal sizes are kept, so a size
            // can appear more than once.
            resolutionList.Sort((r1, r2) => {
                if (r1.width == r2.width)
                    return r2.height - r1.height;
                return r2.width - r1.width;
            });

            PopulateResolutions();
        }

        internal override void OnHideMenu()
        {
            base.OnHideMenu();

            // Hiding the menu before confirming counts as a rejection and restores the previous
            // settings.
            if (confirmDialog.activeSelf)
            {
                RevertResolution();
            }
        }

        public void ApplySettings() {
            int quality = (int)qualitySlider.value;

            Debug.Log("Switching resolution to " + selectedWidth + " x " + selectedHeight + 
                (fullScreenToggle.isOn ? " fullscreen." : " windowed.") + "\nSetting quality level to " + quality + ": " + QualitySettings.names[quality]);
            
            // The resolution changes only when the list is shown. The menu is locked and the
            // 10-second confirm countdown starts.
            if (resolutionPanel.activeSelf) {
                Screen.SetResolution (selectedWidth, selectedHeight, fullScreenToggle.isOn);
                this.GetComponent<CanvasGroup>().interactable = false;
                confirmDialog.SetActive (true);

                revertTimer = 10f;
            }

            // Quality is applied right away in both cases, and RevertResolution also restores it.
            QualitySettings.SetQualityLevel (quality);

            LocalSettingsManager.Instance.UseOptimalResolution = optimalResolutionToggle.isOn;

            // With no confirmation pending, the menu closes immediately.
            if (!confirmDialog.activeSelf)
                MenuManager.Instance.BackToPreviousMenu();
        }

        public void RevertResolution()
        {
            Debug.Log("Reverting resolution to " + previousWidth + " x " + previousHeight + (previousFullScreen ? " fullscreen.." : " windowed.."));

            confirmDialog.SetActive(false);
            this.GetComponent<CanvasGroup>().interactable = true;

            Screen.SetResolution(previousWidth, previousHeight, previousFullScreen);
            QualitySettings.SetQualityLevel(previousQualityLevel);

            // Selecting the row fires its listener, which also resets selectedWidth and
            // selectedHeight. If the old size is not listed, no row changes.
            SelectResolution(previousWidth, previousHeight);
            qualitySlider.value = previousQualityLevel;
            fullScreenToggle.isOn = previousFullScreen;

            CancelRevert();
        }

        public void AcceptResolution()
        {
            confirmDialog.SetActive(false);
            this.GetComponent<CanvasGroup>().interactable = true;

            MenuManager.Instance.BackToPreviousMenu();

            CancelRevert();
        }

        void LateUpdate()
        {
            // Runs one frame after PopulateResolutions sets the flag. A scrollbar value of 1 shows
            // the top of the list.
            if (focusSelected)
            {
                resolutionScrollbar.value = 1;
                focusSelected = false;
            }

            if (revertTimer > 0f)
            {
                // Uses unscaled time, so the countdown runs even when timeScale is 0.
                revertTimer -= Time.unscaledDeltaTime;
                if (revertTimer <= 0f)
                {
                    RevertResolution();
                }
            }
        }

        private void CancelRevert()
        {
            revertTimer = -1f;
        }

        private void PopulateResolutions()
        {
            for (int i = 0; i < resolutionList.Count; i++)
            {
                Resolution res = resolutionList[i];
                CreateResolution(res.width, res.height);
            }

            // Highlights the row for the current screen size. Nothing is selected if that size is
            // not listed.
            SelectResolution(Screen.width, Screen.height);

            focusSelected = true;
        }

        private void SelectResolution(int width, int height)
        {
            // Only the first matching row is selected, which matters when a size appears more than
            // once.
            for (int i = 0; i < resolutionList.Count; i++)
            {
                Resolution res = resolutionList[i];
                if (res.width == width && res.height == height)
                {
                    resolutionContents.GetChild(i).GetComponent<Toggle>().isOn = true;
                    break;
                }
            }
        }

        private void CreateResolution(int width, int height)
        {
            GameObject resObj = Instantiate(resolutionLinePrefab) as GameObject;
            string txt = string.Format("{0} x {1} <alpha=#66>({2})", width, height, GetNiceAspectRatioString(width, height));
            resObj.GetComponentInChildren<TextMeshProUGUI>().text = txt;

            Toggle toggle = resObj.GetComponent<Toggle>();
            // The listener captures this row's size and object. Turning on tints the row and
            // records its size; turning off makes the background transparent.
            toggle.onValueChanged.AddListener(delegate(bool value) {
                if (value) {
                    resObj.GetComponent<Image>().color = selectedResolutionColor;
                    selectedWidth = width;
                    selectedHeight = height;
                } else {
                    resObj.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
                }
            });

            toggle.group = toggleGroup;
            // Rows start unselected; SelectResolution then turns on the current one.
            toggle.isOn = false;

            resObj.transform.SetParent(resolutionContents, false);
        }

        private List<Resolution> resolutionList = new List<Resolution>();

        private static string GetNiceAspectRatioString(int width, int height)
        {
            // The ratio is rounded to two decimals before comparing, and Approximately allows
            // almost no tolerance. That is why 4:3 compares against 1.33 rather than 4/3. Example:
            // 1920/1080 = 1.777… gives 1.78, so "16:9"; 2560/1080 gives 2.37, which matches
            // nothing and prints "2.37".
            float aspectRatio = (float)Math.Round((double)width / (double)height, 2);

            if (Mathf.Approximately(aspectRatio, 1f)) return "1:1";
            if (Mathf.Approximately(aspectRatio, 6f / 5f)) return "6:5";
            if (Mathf.Approximately(aspectRatio, 5f / 4f)) return "5:4";
            if (Mathf.Approximately(aspectRatio, 1.33f)) return "4:3";
            if (Mathf.Approximately(aspectRatio, 3f / 2f)) return "3:2";
            if (Mathf.Approximately(aspectRatio, 16f / 10)) return "16:10";
            if (Mathf.Approximately(aspectRatio, 1.67f) || Mathf.Approximately(aspectRatio, 1.66f)) return "5:3";
            if (Mathf.Approximately(aspectRatio, 1.77f) || Mathf.Approximately(aspectRatio, 1.78f)) return "16:9";
            if (Mathf.Approximately(aspectRatio, 2.33f)) return "21:9";

            return aspectRatio.ToString("0.00"); // unknown aspect ratio;
        }
    }
}
