/*
 * Runs the in-play HUD. It shows score and crystals, opens store pages, and shows one
 * cross-promotion banner picked at random from the URL controller's list. Awake waits until the
 * controller singleton exists and initialises it. OnEnable picks a banner each time the panel is
 * enabled, and ClickToAds opens the stored link.
 */
using System.Collections;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;

public class PlayGUI : MonoBehaviour {
    public Text gui_play_score, gui_play_scistals;
    public Animator right_panel_anim, top_panel_anim, center_panel_anim;
    public Image banner_1;
    
    string banner_url_1;
    string currentUrlAds = string.Empty;



    void Awake() {
        StartCoroutine(WaitForLoadBannerController());
    }

    /// <summary>
    /// Checks once per frame until the URL controller instance exists.
    /// </summary>
    IEnumerator WaitForLoadBannerController() {
        while (URLController.GetInstance() == null) {
            yield return null;
        }
        URLController.GetInstance().Init();
    }
    void OnEnable() {
        UpdateBunners();
    }

    public void UpdatePlayParams() {
        gui_play_score.text = StaticUserData.score.ToString() + " m";
        gui_play_scistals.text = StaticUserData.cristals.ToString();
    }
    public void LikeClick() {
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("Menu", "Like_btn", "click");
        Application.OpenURL("market://details?id=com.PeldaBex.FolowTheLine2");
    }
    public void MoreGameClick() {
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("Menu", "MoreGame_btn", "click");
        Application.OpenURL("market://search?q=pub:" + URLController.GetInstance().team_name);
    }
    public void UpdateBunners(){
        banner_1.gameObject.SetActive(false);
        // With no controller or no entries the banner stays hidden, and banner_url_1 keeps
        // whatever value it had before.
        if (URLController.GetInstance() == null || URLController.GetInstance().listBunnerDatas.Count == 0) return;
        // Works on a copy, so RemoveAt leaves the controller's own list unchanged.
        System.Collections.Generic.List<BunnerData> _temp = new System.Collections.Generic.List<BunnerData>(URLController.GetInstance().listBunnerDatas);
        int val = Random.Range(0, _temp.Count);
        banner_1.sprite = _temp[val].icon_sprite;
        banner_url_1 = _temp[val].game_url;
        _temp.RemoveAt(val);
        banner_1.gameObject.SetActive(true);
    }
    public void ClickToAds(int _id) {
        string url = string.Empty;
        // Only id 0 maps to a link; any other id sends and opens an empty string.
        if (_id == 0) {
            url = banner_url_1;
        }
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("Events", "Bunner_btn", url);
        Application.OpenURL(url);
    }

}
