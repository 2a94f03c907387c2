/*
 * Holds one AudioSource and a clip for each sound type, exposes itself as a static instance set in
 * Awake, and toggles global volume. PlaySingle plays the clip for a type with PlayOneShot, so
 * overlapping sounds do not cut each other off.
 */
using UnityEngine;

public class SoundController : MonoBehaviour {
    public enum SingleType { EXPLOSION, MENU_CLICK, GAMEOVER, MENU_SHOW, CRISTAL, USER, SKIN_SELECT, OPEN_BLOCK, TXTSHOWS }
    public AudioSource source; 
    public AudioClip explosion_clip; 
    public AudioClip menu_show_clip, gameover_clip,menu_click_clip, cristal_up_clip, user_clip, skin_select_clip, open_block_clip, txtshow_clip; 

    /// <summary>
    /// Set by the most recent Awake; it is null until some instance has woken.
    /// </summary>
    public static SoundController instance;
    public static SoundController GetInstance() {
        return instance;
    }
    void Awake() {
        instance = this;
    }
    #region Play Sounds in the Game method
    /// <summary>
    /// A value outside the listed cases plays nothing.
    /// </summary>
    public void PlaySingle(SingleType _type ) {
                switch (_type) {
                    case SingleType.EXPLOSION:
                        source.PlayOneShot(explosion_clip);
                        break;
                    case SingleType.MENU_CLICK:
                        source.PlayOneShot(menu_click_clip);
                        break;
                    case SingleType.GAMEOVER:
                        source.PlayOneShot(gameover_clip);
                        break;
                    case SingleType.MENU_SHOW:
                        source.PlayOneShot(menu_show_clip);
                        break;
                    case SingleType.CRISTAL:
                        source.PlayOneShot(cristal_up_clip);
                        break;
                    case SingleType.USER:
                        source.PlayOneShot(user_clip);
                        break;
                    case SingleType.SKIN_SELECT:
                        source.PlayOneShot(skin_select_clip);
                        break;
                    case SingleType.OPEN_BLOCK:
                        source.PlayOneShot(open_block_clip);
                        break;
                    case SingleType.TXTSHOWS:
                        source.PlayOneShot(txtshow_clip);
                        break;
                }
            }
    #endregion

    public void SoundSwitch() {
        
        // Any volume other than exactly 1 counts as off, so a value such as 0.5 is raised to 1.
        // The chosen state is stored under "AudioVolume" as 0 or 1.
        if (AudioListener.volume == 1f) {
            AudioListener.volume = 0f;
            PlayerPrefs.SetFloat("AudioVolume", 0);
        }
        else {
            AudioListener.volume = 1f;
            PlayerPrefs.SetFloat("AudioVolume", 1);
        }
    }
}
