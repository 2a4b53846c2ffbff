/*
 * Works like SoundMenu but runs on enable and disable. Enabling pauses music and loads the stored
 * volumes into the sliders, and disabling resumes music unless the game has exited. Save persists
 * both volumes and makes both engines reload them, without calling MusicToggled.
 */
using UnityEngine;
using QuateVia;
using QuateVia.files;
using QuateVia.sound;


public class SaveVolumes : MonoBehaviour {
    public SoundVolumeSlider music;
    public SoundVolumeSlider effects;

    void OnEnable() {
        MusicEngine.Instance.PauseMusic(true);

        LocalSettingsManager LSM = LocalSettingsManager.Instance;
        music.volume = LSM.MusicVolume;
        effects.volume = LSM.EffectsVolume;
    }

    void OnDisable() {
        if (!Game.Exited)
            MusicEngine.Instance.PauseMusic(false);
    }

    public void Save() {
        LocalSettingsManager LSM = LocalSettingsManager.Instance;
        LSM.MusicVolume = music.volume;
        LSM.EffectsVolume = effects.volume;
        LSM.SaveChanges();
        SoundEngine.Instance.LoadEffectsVolume();
        MusicEngine.Instance.LoadMusicVolume();
    }
}
