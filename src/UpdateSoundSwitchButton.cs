/*
 * Toggles the global audio volume between full and muted, saves it in PlayerPrefs under
 * AudioVolume and shows the matching sprite; Awake restores the saved value, which defaults to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateSoundSwitchButton : MonoBehaviour 
{
    public Image ButtonImage;

    public Sprite SoundON;
    public Sprite SoundOFF;

    void Awake()
    {
        AudioListener.volume = PlayerPrefs.GetFloat("AudioVolume", 1.0f);
        UpdateButton();
    }

    public void UpdateButton()
    {
        if (AudioListener.volume == 1.0f)
        {
            ButtonImage.sprite = SoundON;
        }
        else
        {
            ButtonImage.sprite = SoundOFF;
        }
    }

    public void SoundSwitch()
    {
        // Any volume other than exactly 1 counts as off, so the next switch sets full volume.
        if (AudioListener.volume == 1.0f)
        {
            AudioListener.volume = 0.0f;
            PlayerPrefs.SetFloat("AudioVolume", 0.0f);
        }
        else
        {
            AudioListener.volume = 1.0f;
            PlayerPrefs.SetFloat("AudioVolume", 1.0f);
        }

        UpdateButton();
    }
}
