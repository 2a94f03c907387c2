/*
 * Settings panel: toggles sound through SoundController and sets the icon to match the new volume.
 * The ads button starts a purchase of the "pay_0" item.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingGUI : MonoBehaviour {

    public Animator anim;
    public Sprite sound_off, sound_on, ads_off, ads;
    public Image sound_img, ads_img;

    public void SoundClick() {
        SoundController.GetInstance().SoundSwitch();

        if (AudioListener.volume == 1f)
            sound_img.sprite = sound_on;
        else
            sound_img.sprite = sound_off;
    }
    public void AdsClick() {
        GoogleBillingManager.purchase("pay_0");
    }
}
