/*
 * Holds the game's panels and title popups and routes between the end-of-run screens. Core calls
 * ShowContinue or ShowGameOver after a crash; ShowGameOver saves scores, shows the totals and
 * schedules an interstitial ad half a second later. RestartGame and ContinueGame hide their
 * panels, set game_mode back to MENU and hand over to Core.RestartGame or Generator.ContinueGame.
 * OpenShop and CloseShop manage isGuiWindowOpen, which Core checks to pause play.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIManager : MonoBehaviour {

    public enum GameMode
    {
        NONE,
        GAMEOVER,
        CONTINUE,
        MENU
    }

    /// <summary>
    /// Records which end-of-run screen is up; CloseMenuPanels reads CONTINUE to move on to the game
    /// over screen.
    /// </summary>
    public GameMode game_mode;

    public ContinueGUI gui_continue;
    public PlayGUI gui_play;
    public StoreGUI gui_store;
    public GameOverGUI gui_gameover;

    public TitlePopController Pop_1_revard;
    public TitlePopController Pop_1_up;

    /// <summary>
    /// Set by OpenShop and cleared by CloseShop; while it is true, Core.Update and
    /// Core.SetTouchUser return early.
    /// </summary>
    public bool isGuiWindowOpen;

    static GUIManager instance;
    public static GUIManager GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    public void UpdateScoresGUI()
    {
        gui_play.gui_play_score.text = StaticUserData.score.ToString() + " m";
    }


    public void ShowGameOver()
    {
        gui_gameover.gameObject.SetActive(true);

        gui_gameover.InitParams();

        game_mode = GameMode.GAMEOVER;

        // Both triggers are cleared before show is set, so a pending hide can't play after it.
        gui_play.top_panel_anim.ResetTrigger("show");
        gui_play.top_panel_anim.ResetTrigger("hide");
        gui_play.top_panel_anim.SetTrigger("show");

        // The best score only ever rises, and both the best and the total are saved on every game
        // over.
        if (StaticUserData.best_score < StaticUserData.score)
        {
            StaticUserData.best_score = StaticUserData.score;
        }
        SaveGameManager.s_SaveGameManager.SaveScore(StaticUserData.best_score);
        SaveGameManager.s_SaveGameManager.SaveTotalScore(StaticUserData.total_score);

        gui_gameover.best_score_txt.text = StaticUserData.best_score.ToString() + " m";
        gui_gameover.total_score_txt.text = StaticUserData.total_score.ToString() + " m";

        SoundController.GetInstance().PlaySingle(SoundController.SingleType.GAMEOVER);

        // Invoke finds the method by its name string, so renaming ShowAdsAfterDelay stops the ad
        // without any compile error.
        Invoke("ShowAdsAfterDelay", 0.5f);
    }

    public void ShowAdsAfterDelay()
    {
        GoogleAdMobManager.GetInstance().ShowInterstitialAd();
    }

    public void ShowContinue()
    {
        gui_continue.gameObject.SetActive(true);

        gui_continue.InitContinue();

        game_mode = GameMode.CONTINUE;
    }

    public void RestartGame()
    {
        gui_play.top_panel_anim.ResetTrigger("show");
        gui_play.top_panel_anim.ResetTrigger("hide");

        gui_gameover.anim.SetTrigger("hide");
        gui_play.top_panel_anim.SetTrigger("hide");
        game_mode = GameMode.MENU;
        Core.GetInstance().RestartGame();
    }

    public void ContinueGame()
    {
        game_mode = GameMode.MENU;
        gui_continue.anim.SetTrigger("hide");

        Generator.GetInstance().ContinueGame();
    }

    public void CloseMenuPanels()
    {
        gui_gameover.gameObject.SetActive(false);
        gui_continue.gameObject.SetActive(false);

        // Closing from the continue screen moves on to the game over screen, which saves the
        // scores and schedules the ad.
        if (game_mode == GameMode.CONTINUE)
        {
            ShowGameOver();
        }
    }



    public void OpenShop(bool _isTabCristals)
    {
        // When a window is already open, only a crystal-tab request or a store that is already
        // showing gets through; the store also stays shut while the user is held.
        if (isGuiWindowOpen == true)
        {
            if ((_isTabCristals == false) && (gui_store.gameObject.activeSelf == false))
            {
                return;
            }
        }

        if (Core.GetInstance().isTake == true)
        {
            return;
        }

        isGuiWindowOpen = true;

        gui_store.gameObject.SetActive(true);
        if (_isTabCristals == true)
        {
            gui_store.InitTab(true);
        }
        else
        {
            gui_store.InitTab(false);
        }

        
    }

    public void CloseShop()
    {
        // The flag clears at once, while the hide animation is still playing.
        isGuiWindowOpen = false;

        gui_store.anim.SetTrigger("hide");
    }


}
