/*
 * Displays the game-over scores and a map-unlock meter. progress_open_block grows in steps of 17,
 * and each step shrinks a mask over the picture of the next map. Steps come from crystals spent in
 * MapOpenCristal or from counters accumulated in Core during play. InitParams folds those counters
 * in and animates them one second later through WaitForAnim. When progress reaches 85,
 * AnimateOpenBlock resets it to 0, loads more levels, raises donate_level and saves it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameOverGUI : MonoBehaviour {

    public Animator anim;
    public Text best_score_txt, total_score_txt, cristal_price_txt;
    public GameObject new_segment_txt, finish_levels_txt;
    public RectTransform line_tr;
    public Image  maska_tr; // Covered part of the map
    public List<Sprite> listTracs = new List<Sprite>();
    public Image next_level_view;
    private float lastClickTimer = 0;


    /// <summary>
    /// Progress moves through 0, 17, 34, 51, 68, 85, and 85 or every map open blocks further
    /// purchases. Clicks within 0.5 s of the last one are ignored, measured in real time so
    /// timeScale has no effect.
    /// </summary>
    public void MapOpenCristal() {
        // donate_level + 9 equal to listTracs.Count is the same state InitParams shows as all maps
        // finished.
        if (StaticUserData.progress_open_block == 85 || StaticUserData.donate_level + 9 == listTracs.Count || Time.realtimeSinceStartup - lastClickTimer < 0.5f)
            return;
		int actual_price = GetActualPrice();
        if (StaticUserData.cristals < actual_price) {
            GUIManager.GetInstance().OpenShop(true);
            return;
        }
        // At zero progress the mask is set fully covered before the first step animates.
        if (StaticUserData.progress_open_block == 0) {
            maska_tr.fillAmount = 1f;
        }
        if (StaticUserData.progress_open_block < 0)
            new_segment_txt.SetActive(false);
        
        StaticUserData.cristals -= actual_price;
        // Progress is raised before the coroutine starts, because AnimateOpenBlock reads this new
        // value as its target.
        StaticUserData.progress_open_block += 17;
        GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();

        StartCoroutine(AnimateOpenBlock());
        lastClickTimer = Time.realtimeSinceStartup;
    }
    IEnumerator AnimateOpenBlock() {
        // The mask shrinks at 0.5 per second until its fill is at most 1 minus progress/100. For
        // example, progress 34 stops it at 0.66.
        float finish_val = StaticUserData.progress_open_block / 100f;
        while (maska_tr.fillAmount > 1f - finish_val) {
            maska_tr.fillAmount -= Time.deltaTime * 0.5f;
            yield return null;
        }

        // Reaching 85 completes the current map. The generator gets donate_level + 9 and + 10,
        // then donate_level advances and is saved before the next-map picture fades.
        if (StaticUserData.progress_open_block == 85) {
            StaticUserData.progress_open_block = 0;
            Generator.GetInstance().LoadLevelsFromResources(StaticUserData.donate_level + 9, StaticUserData.donate_level + 10);
            StaticUserData.donate_level++;
            cristal_price_txt.text = GetActualPrice().ToString();
            new_segment_txt.SetActive(true);
            SoundController.GetInstance().PlaySingle(SoundController.SingleType.OPEN_BLOCK);
            SaveGameManager.s_SaveGameManager.SaveOpenLevel(StaticUserData.donate_level);

            StartCoroutine(AnimateToAlpha());
        }
        else
            new_segment_txt.SetActive(false);

        // InitParams runs only while the mask still covers more than 15 percent. It resets the
        // fill from the stored progress and refreshes the texts.
        if (maska_tr.fillAmount > 0.15f)  InitParams();
    }
    IEnumerator AnimateToAlpha() {
        // Fades the next-map picture at 2 alpha per second until alpha is at most 0.3. Starting
        // from 1, this takes about 0.35 seconds.
        while (next_level_view.color.a > 0.3f) {
            next_level_view.color = new Color(1,1,1, next_level_view.color.a - Time.deltaTime * 2f);
            yield return null;
        }
    }
    public void InitParams() {
        best_score_txt.text = StaticUserData.best_score.ToString() + " m";
        total_score_txt.text = StaticUserData.total_score.ToString() + " m";

        if (StaticUserData.donate_level + 9 == listTracs.Count) {
            StaticUserData.progress_open_block = 85;
            Core.GetInstance().progress_open_block_from_game = 0;
            Core.GetInstance().last_progress_open_block_from_game = 0;
            cristal_price_txt.text = "0";
            maska_tr.fillAmount = 1f;
            line_tr.gameObject.SetActive(false);
            new_segment_txt.SetActive(false);
            finish_levels_txt.SetActive(true);
            return;
        } 
        bool opens = false;
        // The mask is set from progress before the in-game gains are added. The delayed
        // AnimateOpenBlock therefore animates from the old coverage to the new total.
        maska_tr.fillAmount = ((100 - StaticUserData.progress_open_block)/100f);
        if (Core.GetInstance().progress_open_block_from_game != 0 || Core.GetInstance().last_progress_open_block_from_game != 0)
            opens = true;
        // Both Core counters are added and then zeroed, so a second call does not add the same
        // gain twice.
        StaticUserData.progress_open_block += Core.GetInstance().progress_open_block_from_game + Core.GetInstance().last_progress_open_block_from_game;
        Core.GetInstance().progress_open_block_from_game = 0;
        Core.GetInstance().last_progress_open_block_from_game = 0;
        cristal_price_txt.text = GetActualPrice().ToString();
        // Position of the cursor line
        float covered_percent = maska_tr.fillAmount * 100f;
        // With fill 0.66, covered is 66 and y = 274 * (100 - 66 + 17) / 100 = 139.74.
        float line_pos_y = 274f * (100f - covered_percent + 17f) / 100f;
        line_tr.localPosition = new Vector3(line_tr.localPosition.x, line_pos_y, line_tr.localPosition.z);

        // Picture of the next map, in front
        if (StaticUserData.donate_level + 9 < listTracs.Count) {
            next_level_view.color = new Color(1, 1, 1, 1);
            next_level_view.sprite = listTracs[StaticUserData.donate_level + 9];
        }
        if (StaticUserData.progress_open_block < 0f)
            new_segment_txt.SetActive(false);

        // The one-second delay comes before the mask animates the progress earned in play.
        if(opens) Invoke("WaitForAnim", 1f);

    }
    int GetActualPrice() {
        int result = 10;
        if (StaticUserData.progress_open_block > 68) {
            // Above 68, step_percent measures how far progress is into the last 17-point step. For
            // progress 77, step_percent = 900 / 17 = 52, and the price is 10 * 33 / 100 = 3 in
            // integer math. At 68 or below the price stays 10.
            int step_percent  = ((StaticUserData.progress_open_block - 68) * 100) / 17;
            result = (result * (85 - step_percent)) / 100;
        }
        
        return result;
    }
    public void WaitForAnim() {
        StartCoroutine(AnimateOpenBlock());
    }
}
