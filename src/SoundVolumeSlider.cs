using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SoundVolumeSlider : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// The icon used to indicate that volume is off.
    /// </summary>
    public Image disabledIcon;
    
    /// <summary>
    /// Audio source with the volume controlled by the slider.
    /// </summary>
    public AudioSource audioSource;
    
    /// <summary>
    /// Slider used to control the volume.
    /// </summary>
    public Slider slider;
    
    /// <summary>
    /// The name of the volume field in the audio source.
    /// </summary>
    public string audioPropertyName;
    
    /// <summary>
    /// Reads straight from the slider, so it always matches what the user sees; setting it also
    /// pushes the new gain to the mixer.
    /// </summary>
    public float volume
    {
        get { return slider.value;}
        set
        {
            slider.value = value;
            UpdateVolume();
        }
    }
    
    /// <summary>
    /// Updates the volume of the target audio source.
    /// </summary>
    public void UpdateVolume()
    {
        // The off icon shows for a value of zero or below.
        disabledIcon.gameObject.SetActive(slider.value <= 0);
        // Writes the converted gain into the exposed mixer parameter named by audioPropertyName,
        // so that name must match a parameter exposed on the mixer used by the audio source's
        // output group.
        audioSource.outputAudioMixerGroup.audioMixer.SetFloat(audioPropertyName, QuateVia.sound.BaseSoundEngine.VolumeToGain(slider.value));
    }
    
    /// <summary>
    /// Plays the current sound on select.
    /// </summary>
    public void OnSelect(BaseEventData eventData)
    {
        // Plays a sample while the slider is focused, so the level can be heard while it is
        // changed.
        audioSource.Play();
    }

    /// <summary>
    /// Stops all sounds on deselect.
    /// </summary>
    public void OnDeselect(BaseEventData eventData)
    {
        audioSource.Stop();
    }
}
