/*
 * Shows a countdown offer to continue after a loss. A fill bar drains from 0.75 toward zero, and
 * if it empties the panel closes and the game-over screen opens. Pressing the action button
 * freezes the countdown and either spends 10 crystals to resume play or opens the shop.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using SA.Common.Pattern;

public class ContinueGUI : MonoBehaviour {

    public Animator anim;
    public Image line;
    public Image btn;
    /// <summary>
    /// isPause is cleared when AnimateLine starts and set by ActionBtn. After a click it stays set,
    /// so the bar stops draining until InitContinue runs again.
    /// </summary>
    bool isLike, isBreake, isPause;

    public void InitContinue() {
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("ContinueGUI", "Show", string.Empty);
        StartCoroutine(AnimateLine());
    }
    IEnumerator AnimateLine() {
        isPause = false;
        line.fillAmount = 0.75f;
        // At 0.1 fill per second of scaled time, the starting 0.75 drains in about 7.5 seconds.
        // The last subtraction can go below zero, which ends the loop.
        while (line.fillAmount > 0f) {
            if(!isPause)
            line.fillAmount -= Time.deltaTime * 0.1f;
            yield return null;
        }
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("ContinueGUI", "Autoclose", string.Empty);
        Close();
    }
    public void ActionBtn() {
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("ContinueGUI", "ActionBtn", "click");
        isPause = true;
        if (StaticUserData.cristals >= 10) {
            Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("ContinueGUI", "ActionBtn", "use");
            StaticUserData.cristals -= 10;
            GUIManager.GetInstance().gui_play.UpdatePlayParams();
            GUIManager.GetInstance().ContinueGame();
        } else {
            GUIManager.GetInstance().OpenShop(true);
        }
    }
    public void Close() {
        GUIManager.GetInstance().ShowGameOver();
        anim.SetTrigger("hide");
    }
}
