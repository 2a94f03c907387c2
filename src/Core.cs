/*
 * Runs one play session frame by frame. While the player holds the user object, Update moves it to
 * the pointer and scrolls the camera upward at 2 plus a clamped acceleration. It also turns
 * elapsed time into score ticks through AddScore and probes four points around the user for a
 * background hit or a crystal. SetTouchUser starts or pauses the run, GameOver records the respawn
 * point, picks the continue or game over screen and clears tr_user, isTake and isCameraMove, and
 * RestartGame asks Generator for a fresh start. Update does nothing while a GUI window is open or
 * tr_user is null.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class Core : MonoBehaviour {

    public PlayGUI mc_PlayGUI;

    /// <summary>
    /// True while the player is dragging the user; Update then moves it with the pointer, and
    /// GUIManager.OpenShop refuses to open the store.
    /// </summary>
    [HideInInspector]
    public bool isTake;

    /// <summary>
    /// Gates the once-per-second Generator.UpdateProgress call in Update; GameOver clears it.
    /// </summary>
    [HideInInspector]
    public bool isGameLoaded;

    /// <summary>
    /// Block progress within the current cycle, from 0 up to 25, recomputed by AddScore on every
    /// tick.
    /// </summary>
    [HideInInspector]
    public int progress_open_block_from_game;

    /// <summary>
    /// Sum of finished cycles; each wrap adds exactly 25, because progress_piece_level is 0 there,
    /// so d = 0, r = 0 and progress is 25.
    /// </summary>
    [HideInInspector]
    public int last_progress_open_block_from_game;

    /// <summary>
    /// Seconds since the last progress update. It keeps counting while isGameLoaded is false, so
    /// the first update after loading can come on the very next frame.
    /// </summary>
    float timerUpdateProgress;

    /// <summary>
    /// Countdown of score ticks to the next block-progress step; refilled to 100 plus
    /// complexity_piece_open on each wrap and on game over.
    /// </summary>
    int progress_piece_level = 100;

    /// <summary>
    /// Extra ticks per cycle: it grows by 10 at each wrap, so cycles last 100, 110, 120 ticks and
    /// so on; nothing in this class lowers it.
    /// </summary>
    int complexity_piece_open;

    Transform cameraTransform;
    /// <summary>
    /// True while the run is moving; SetTouchUser sets it on a grab, and a release or GameOver
    /// clears it.
    /// </summary>
    bool isCameraMove;
    /// <summary>
    /// The user object being steered; null means no player has been grabbed yet or GameOver
    /// destroyed it.
    /// </summary>
    Transform tr_user;

    /// <summary>
    /// Gains 2 per second and resets to 0 once it passes 1, so there are about two score ticks per
    /// second while the camera moves.
    /// </summary>
    float tick_counter;

    float _acceleration;
    /// <summary>
    /// Clamped to 0 through 5 on every set, so the camera climbs at 2 to 7 units per second; for
    /// example, subtracting 0.15 from 0.1 stores 0.
    /// </summary>
    public float acceleration
    {
        get{ return _acceleration; }
        set
        {
            _acceleration = value;
            if (_acceleration < 0)
            {
                _acceleration = 0;
            }
            if (_acceleration > 5)
            {
                _acceleration = 5;
            }
        }
    }

    /// <summary>
    /// Set in Awake, so GetInstance returns the last Core to wake.
    /// </summary>
    static Core instance;
    public static Core GetInstance()
    {
        return instance;
    }


    void Awake()
    {
        instance = this;
        cameraTransform = Camera.main.transform;

        GoogleBillingManager.init();
    }
	
	
	void Update () 
    {
        // Checked before the window test, so Escape quits even while a GUI window is open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }

        // While a window is open, everything below pauses: the progress timer, scrolling, scoring,
        // dragging and collision probes.
        if (GUIManager.GetInstance() != null)
        {
            if (GUIManager.GetInstance().isGuiWindowOpen)
            {
                return;
            }
        }

        if (tr_user == null)
        {
            return;
        }
        

        // Counts every frame, but calls Generator only after a full second while the game is
        // loaded, then restarts the count from 0.
        timerUpdateProgress += Time.deltaTime;
        if (isGameLoaded == true && timerUpdateProgress >= 1)
        {
            timerUpdateProgress = 0;
            Generator.GetInstance().UpdateProgress();
        }

        if (isCameraMove == true)
        {
            // Below a camera height of 10, a new run is held at base speed unless it is a
            // continued game. Above that height, acceleration grows by 0.01 per second and reaches
            // the cap of 5 only after 500 seconds.
            if (cameraTransform.position.y < 10)
            {
                if (Generator.GetInstance().isContinueGame == false)
                {
                    acceleration = 0;
                }
            }
            else
            {
                acceleration += Time.deltaTime * 0.01f;
            }
            cameraTransform.position += Vector3.up * Time.deltaTime * (2f + acceleration);

            // Score ticks come from time spent moving, not from the user's height.
            tick_counter += Time.deltaTime * 2f;
            if (tick_counter > 1)
            {
                tick_counter = 0;
                AddScore();
            }
        }

        


        if (isTake == true)
        {
            // The pointer is converted to world space, and the user keeps its own z.
            Vector2 mp = Input.mousePosition;
            Vector3 mwp = Camera.main.ScreenToWorldPoint(mp);
            
            // The user may follow the pointer down or sideways by any distance, but a jump of 1
            // unit or more upward in one frame ends the run; for example, going from y 3.0 to a
            // pointer at y 4.2 gives 1.2 and calls GameOver.
            if (mwp.y - tr_user.position.y < 1f) 
            {
                tr_user.position = new Vector3(mwp.x, mwp.y, tr_user.position.z);
            }
            else
            {
                GameOver();
                return;
            }
        }

        // Probes every layer except layer 8.
        int mask = ~(1 << 8);

        Vector3 p = tr_user.position;
        // Four probe points sit 0.05 units above, right of, below and left of the user's centre.
        List<Vector2> listPoints = new List<Vector2>();
        listPoints.Add(new Vector2(p.x, p.y + 0.05f));
        listPoints.Add(new Vector2(p.x + 0.05f, p.y));
        listPoints.Add(new Vector2(p.x, p.y - 0.05f));
        listPoints.Add(new Vector2(p.x - 0.05f, p.y));

        RaycastHit2D hit;

        foreach (Vector2 item in listPoints)
        {

            // A zero direction with zero distance turns the raycast into a point test: it returns
            // a collider that contains the point, if there is one.
            hit = Physics2D.Raycast(item, Vector2.zero, 0, mask);

            if (!hit.collider)
            {
                continue;
            }

            // Touching the background ends the run at once, and the remaining probe points are
            // skipped.
            if (hit.collider.CompareTag("background"))
            {
                GameOver();
                return;
            }

            // Each crystal branch returns, so at most one crystal is collected per frame, even
            // when several probes touch crystals.
            if (hit.collider.CompareTag("cristal"))
            {
                // A crystal named exactly "slow" lowers acceleration by 0.15, tints the burst blue
                // and shows a popup with an empty reward line.
                if (hit.collider.name == "slow")
                {
                    acceleration -= 0.15f;
                    Destroy(hit.collider.gameObject);

                    SoundController.GetInstance().PlaySingle(SoundController.SingleType.CRISTAL);
                    SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);

                    Generator.GetInstance().GetUser().effect_expl_cristal.startColor = new Color32(32, 192, 255, 255);
                    Generator.GetInstance().GetUser().effect_expl_cristal.Play();
                    GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
                    GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
                    GUIManager.GetInstance().Pop_1_up.title.text = "Speed slowed";
                    GUIManager.GetInstance().Pop_1_up.reward.text = string.Empty;
                    GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(true);
                    return;
                }
                else if (hit.collider.name.Contains("x"))
                {
                    string[] listStr = hit.collider.name.Split(new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries);

                    Destroy(hit.collider.gameObject);

                    SoundController.GetInstance().PlaySingle(SoundController.SingleType.CRISTAL);
                    SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);

                    Generator.GetInstance().GetUser().effect_expl_cristal.Play();
                    GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
                    GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
                    GUIManager.GetInstance().Pop_1_up.title.text = "Congratulations";
                    GUIManager.GetInstance().Pop_1_up.reward.text = "you opened new effect!";
                    GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(true);
                    // Opens the skin in the store and persists it as opened.
                    GUIManager.GetInstance().gui_store.listSkins[int.Parse(listStr[1])].Open();
                    SaveGameManager.s_SaveGameManager.SaveSkins(int.Parse(listStr[1]), 1);
                    return;
                }
                else
                {
                    // Any other crystal counts as one ordinary collected crystal.
                    CristalActive(hit.collider);
                    return;
                }

            }


        }
	}



    #region CRISTALS

    /// <summary>
    /// Adds one crystal, refreshes the crystal label, destroys the crystal object and plays its
    /// sound; the burst is tinted pink, unlike the blue used for the slow crystal.
    /// </summary>
    public void CristalActive(Collider2D _collider)
    {
        Generator.GetInstance().GetUser().effect_expl_cristal.startColor = new Color32(255, 156, 243, 255);
        Generator.GetInstance().GetUser().effect_expl_cristal.Play();
        StaticUserData.cristals += 1;
        GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
        Destroy(_collider.gameObject);
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.CRISTAL);
    }
    #endregion

    #region INITIALIZE

    /// <summary>
    /// Called with the user transform to grab it and with null to let go, and ignored while a GUI
    /// window is open. A grab stores the transform and sets isTake; if the camera was stopped, it
    /// also starts the background, resets Generator triggers, hides the side and centre panels and
    /// starts the user moving. A null call always ends with isTake and isCameraMove false, the
    /// background stopped, the right panel shown and the user paused.
    /// </summary>
    public void SetTouchUser(Transform _tr)
    {
        if (GUIManager.GetInstance() != null)
        {
            if (GUIManager.GetInstance().isGuiWindowOpen)
            {
                return;
            }
        }
        
        // On release the previous transform is kept, so Update still probes collisions for the
        // paused user.
        if (_tr != null)
        {
            tr_user = _tr;
        }
        
        isTake = true;
        if (!isCameraMove)
        {
            isCameraMove = true;
            
            BackgroundEffect.GetInstance().ActiveMoveBg_Continue();

            Generator.GetInstance().ResetTriggers();

            GUIManager.GetInstance().gui_play.right_panel_anim.SetTrigger("hide");
            GUIManager.GetInstance().gui_play.center_panel_anim.SetTrigger("hide");
            
            Generator.GetInstance().GetUser().StartMove();
        }

        if (_tr == null)
        {
            isTake = false;
            isCameraMove = false;

            BackgroundEffect.GetInstance().DeactiveMoveBg();
            
            GUIManager.GetInstance().gui_play.right_panel_anim.SetTrigger("show");

            Generator.GetInstance().GetUser().StartPause();
        }

        SoundController.GetInstance().PlaySingle(SoundController.SingleType.USER);
    }

    #endregion

    #region GAMEOVER

    /// <summary>
    /// One score tick: raises the run score and total score by one, advances block progress, then
    /// checks the distance milestones.
    /// </summary>
    public void AddScore()
    {
        StaticUserData.score += 1;
        StaticUserData.total_score += 1;

        progress_piece_level -= 1;
        // Example with complexity 0: after 40 ticks progress_piece_level is 60, d = 60, r = 15, so
        // progress is 10 of 25. With complexity 10 and 110 left, d = 100 and progress is 0.
        int d = progress_piece_level * 100 / (100 + complexity_piece_open);
        int r = d * 25 / 100;
        progress_open_block_from_game = 25 - r;
       
        // The countdown runs from 100 plus complexity down to 0. When it reaches 0, the cycle's
        // full 25 is banked, complexity rises by 10 and the countdown refills to the new, longer
        // length.
        if (progress_piece_level <= 0)
        {
            last_progress_open_block_from_game += progress_open_block_from_game;
            complexity_piece_open += 10;
            progress_piece_level = 100 + complexity_piece_open;
        }
       
        // Refreshes the distance label after every tick.
        GUIManager.GetInstance().UpdateScoresGUI();

        // Each milestone only unlocks if the skin it opens is still closed.
        if (StaticUserData.score == 250)
        {
            if (!GUIManager.GetInstance().gui_store.listSkins[16].isOpen)
            {
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_up.title.text = "New record 250m";
                GUIManager.GetInstance().Pop_1_up.reward.text = "you opened new effect!";
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(true);

                GUIManager.GetInstance().gui_store.listSkins[16].Open();
                SaveGameManager.s_SaveGameManager.SaveSkins(16, 1);
                SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
            }
        }
        else if (StaticUserData.score == 450)
        {
            if (!GUIManager.GetInstance().gui_store.listSkins[12].isOpen)
            {
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_up.title.text = "New record 450m";
                GUIManager.GetInstance().Pop_1_up.reward.text = "you opened new effect!";
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(true);

                GUIManager.GetInstance().gui_store.listSkins[12].Open();
                SaveGameManager.s_SaveGameManager.SaveSkins(12, 1);
                SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
            }
        }
        else if (StaticUserData.score == 650)
        {
            if (!GUIManager.GetInstance().gui_store.listSkins[7].isOpen)
            {
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
                GUIManager.GetInstance().Pop_1_up.title.text = "New record 650m";
                GUIManager.GetInstance().Pop_1_up.reward.text = "you opened new effect!";
                GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(true);

                GUIManager.GetInstance().gui_store.listSkins[7].Open();
                SaveGameManager.s_SaveGameManager.SaveSkins(7, 1);
                SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
            }
        }

        // These distance bonuses are independent of the skin milestones above. At each exact
        // hundred from 100 to 600, the player gets a tenth of the distance in crystals, for
        // example 30 at 300, and no earlier payout is checked.
        if (StaticUserData.score == 100)
        {
            // Both popups are hidden first, so only the reward popup is left visible.
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 100m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 10";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 10;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
        else if (StaticUserData.score == 200)
        {
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 200m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 20";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 20;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
        else if (StaticUserData.score == 300)
        {
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 300m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 30";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 30;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
        else if (StaticUserData.score == 400)
        {
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 400m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 40";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 40;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
        else if (StaticUserData.score == 500)
        {
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 500m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 50";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 50;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
        else if (StaticUserData.score == 600)
        {
            GUIManager.GetInstance().Pop_1_up.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(false);
            GUIManager.GetInstance().Pop_1_revard.title.text = "Distance 600m";
            GUIManager.GetInstance().Pop_1_revard.reward.text = "bonus 60";
            GUIManager.GetInstance().Pop_1_revard.gameObject.SetActive(true);

            StaticUserData.cristals += 60;
            GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.TXTSHOWS);
        }
    }

    /// <summary>
    /// Ends the run. The respawn point is read from the user's position before the object is
    /// destroyed, so this order must stay. The continue screen appears only when Generator reports
    /// that the current level is not the start level and no continue is in progress; otherwise the
    /// game over screen is shown.
    /// </summary>
    public void GameOver()
    {
        Generator.GetInstance().InitRespawn(tr_user.position);   

        if (Generator.GetInstance().IsCurrentLevelStart() == false && Generator.GetInstance().isContinueGame == false)
        {
            GUIManager.GetInstance().ShowContinue();
        }
        else
        {
            GUIManager.GetInstance().ShowGameOver();
        }

        BackgroundEffect.GetInstance().DeactiveMoveBg();

        Destroy(tr_user.gameObject);
        isTake = false;
        tr_user = null;
        isCameraMove = false;

        // Stops the once-per-second progress updates until the flag is set again.
        isGameLoaded = false;

        // Refills the countdown at the current complexity, so the next run keeps the longer cycle
        // length; progress_open_block_from_game keeps its last value.
        progress_piece_level = 100 + complexity_piece_open;

        SoundController.GetInstance().PlaySingle(SoundController.SingleType.EXPLOSION);
    }

    /// <summary>
    /// Starts a fresh run. It clears the continue flag so a later GameOver may offer a continue
    /// again, resets triggers, shows the side and centre panels, pauses the user and asks Generator
    /// to start at 0 from the centre with the current skin.
    /// </summary>
    public void RestartGame()
    {
        Generator.GetInstance().isContinueGame = false;

        Generator.GetInstance().ResetTriggers();
        GUIManager.GetInstance().gui_play.right_panel_anim.SetTrigger("show");
        GUIManager.GetInstance().gui_play.center_panel_anim.SetTrigger("show");
        Generator.GetInstance().GetUser().StartPause();

        Generator.GetInstance().InitStartGame(0, Enums.RespawnPosition.CENTER, Generator.GetInstance().current_user_skin.id_skin);
        SoundController.GetInstance().PlaySingle(SoundController.SingleType.MENU_SHOW);
    }
    

    /// <summary>
    /// Moves the camera to x 0 at the given height and keeps its z; a height of exactly 0 also
    /// returns the background to its start.
    /// </summary>
    public void SetPosCamera(float _yPos)
    {
        cameraTransform.position = new Vector3(0, _yPos, cameraTransform.position.z);
        if (_yPos == 0)
        {
            BackgroundEffect.GetInstance().ToStartBg();
        }
    }

    public float GetPosCamera()
    {
        return cameraTransform.position.y;
    }

    #endregion
}
