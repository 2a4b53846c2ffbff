/*
 * Edits music and effects volume. Showing the menu pauses music and loads the stored volumes into
 * the sliders, and hiding it resumes music unless the game has exited. Save stores and persists
 * both volumes, makes both engines reload them, and then calls MusicToggled.
 */
using QuateVia.files;
using QuateVia.sound;
using UnityEngine;

namespace QuateVia.ui.menus
{
    public class SoundMenu : BaseMenu
    {
        public SoundVolumeSlider music;
        public SoundVolumeSlider effects;

        internal override void OnShowMenu()
        {
            base.OnShowMenu();

            MusicEngine.Instance.PauseMusic(true);

            LocalSettingsManager LSM = LocalSettingsManager.Instance;
            music.volume = LSM.MusicVolume;
            effects.volume = LSM.EffectsVolume;
        }

        internal override void OnHideMenu()
        {
            base.OnHideMenu();

            if (!Game.Exited)
                MusicEngine.Instance.PauseMusic(false);
        }

        public void Save()
        {
            LocalSettingsManager LSM = LocalSettingsManager.Instance;
            LSM.MusicVolume = music.volume;
            LSM.EffectsVolume = effects.volume;
            LSM.SaveChanges();
            SoundEngine.Instance.LoadEffectsVolume();
            MusicEngine.Instance.LoadMusicVolume();
            MusicEngine.Instance.MusicToggled();
        }
    }
}
