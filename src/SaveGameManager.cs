/*
 * Persists player data in PlayerPrefs under fixed keys and loads it into StaticUserData at Start.
 * Skins are stored as a comma-separated list of per-skin status codes, which the code reads as 0
 * locked, 1 open and 2 selected. Selecting a skin with status 2 demotes any other 2 to 1. Awake
 * publishes the instance in s_SaveGameManager so other scripts can call the save methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SA.Common.Pattern;
using System.Text;

public class SaveGameManager : MonoBehaviour {

    /// <summary>
    /// Each index matches the same index in the store's listSkins.
    /// </summary>
    public List<int> listDumpLevels = new List<int>(); 
    /// <summary>
    /// Holds the largest status value parsed. It is set only when skins are loaded from a saved
    /// string.
    /// </summary>
    private int max_open_level; 
    
    public static SaveGameManager s_SaveGameManager;
    void Awake() {
        s_SaveGameManager = this;
    }
    void Start() {
        //Load LevelsComplete
        LoadSaveSkins();

        // Each value falls back to 0 when its key has never been written.
        StaticUserData.cristals = LoadGold();
        StaticUserData.best_score = LoadScore();
        StaticUserData.total_score = LoadTotalScore();
        StaticUserData.donate_level = LoadOpenLevel();
        StaticUserData.progress_open_block = LoadProgressOpenLevel();

        GUIManager.GetInstance().gui_play.gui_play_scistals.text = StaticUserData.cristals.ToString();
    }

    //SAVE NUMERIC DATA
    public void SaveGold(int _gold) {
        PlayerPrefs.SetInt("gold", _gold);
    }
    public void SaveScore(int _score) {  
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("BestScore", "Score", _score.ToString());
        PlayerPrefs.SetInt("score", _score);
    }
    public void SaveTotalScore(int _score) {
        PlayerPrefs.SetInt("total_score", _score);
    } 
    public void SaveOpenLevel(int _num) {  
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("OpenLevels", "Max", _num.ToString());
        PlayerPrefs.SetInt("level_opened", _num);
    }
    public void SaveProgressOpenLevel(int _progress) {
        PlayerPrefs.SetInt("level_opened_progress", _progress);
    }

    //LOAD NUMERIC DATA
    public int LoadScore() {
        return PlayerPrefs.GetInt("score", 0);
    }
    public int LoadTotalScore() {
        return PlayerPrefs.GetInt("total_score", 0);
    }
    public int LoadGold() {
       return PlayerPrefs.GetInt("gold", 0);
    }
    public int LoadOpenLevel() {
        return PlayerPrefs.GetInt("level_opened", 0);
    }
    public int LoadProgressOpenLevel() {
        return PlayerPrefs.GetInt("level_opened_progress", 0);
    }

    //SAVE SKINS
    public int GetMaxOpenLevel() {
        return max_open_level;
    }
    public void SaveSkins(int _id, int _status) {
        listDumpLevels[_id] = _status;
        // Keeps a single selected skin: every other entry with status 2 becomes 1.
        if (_status == 2) {
            for (int i = 0; i < listDumpLevels.Count; i++) {
                if (i != _id && listDumpLevels[i] == 2)
                    listDumpLevels[i] = 1;
            }
        }
        // Counts skins with any non-zero status and sends that count as an analytics event.
        int counter = 0;
        for (int i = 0; i < listDumpLevels.Count; i++) {
            if (listDumpLevels[i] != 0)
                counter++;
        }
        Singleton<AndroidGoogleAnalytics>.Instance.SendEvent("OpenSkins", "SkinOpens", counter.ToString());
        // Writes a trailing comma, for example [2,1,0] becomes "2,1,0,". The loader drops the
        // resulting empty entry with RemoveEmptyEntries.
        PlayerPrefs.SetString("LevelsComplete", ConvertList_Int_to_String(listDumpLevels));
    }
    public void LoadSaveSkins() {
        if (PlayerPrefs.HasKey("LevelsComplete")) {
            string strSaveDump = PlayerPrefs.GetString("LevelsComplete");
            string[] splitedString = strSaveDump.Split(new Char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
            listDumpLevels = ConvertArray_string_to_listInt(splitedString);
        }
        else {
            // On first run, builds 24 entries with only skin 0 selected.
            for (int i = 0; i < 24; i++) {
                if(i==0) listDumpLevels.Add(2);
                else listDumpLevels.Add(0);
            }
        }
        for (int i = 0; i < listDumpLevels.Count; i++) {
            // listSkins needs at least as many entries as the status list, or indexing throws. If
            // several entries are 2, the last one wins.
            GUIManager.GetInstance().gui_store.listSkins[i].isOpen = listDumpLevels[i] != 0;
            if (listDumpLevels[i] == 2)
                Generator.GetInstance().current_user_skin = GUIManager.GetInstance().gui_store.listSkins[i];
        }
        // When no entry is 2, skin 0 becomes current and is saved as selected.
        if (Generator.GetInstance().current_user_skin == null) {
            Generator.GetInstance().current_user_skin = GUIManager.GetInstance().gui_store.listSkins[0];
            listDumpLevels[0] = 2;
            SaveSkins(0, 2);
        }
    }
    public List<int> GetSaveLevels() {
        return listDumpLevels;
    }
    public int GetLastLevelComplete() {
        int val = 0;
        // Returns 0 for an empty list; otherwise it returns the status of the last skin.
        if (listDumpLevels.Count > 0)
            val = listDumpLevels[listDumpLevels.Count - 1];
        return val;
    }
    List<int> ConvertArray_string_to_listInt(string[] _array) {
        max_open_level = 0;
        List<int> _list = new List<int>();
        foreach (string item in _array) {
            // Int32.Parse throws FormatException on any non-numeric entry in the saved string.
            int value = Int32.Parse(item);
            _list.Add(value);
            if(max_open_level < value)
                max_open_level = value;
        }
        return _list;
    }
    string ConvertList_Int_to_String(List<int> _list) {
        StringBuilder strList = new StringBuilder();
        foreach (int item in _list) {
            strList.Append(item).Append(",");
        }
        return strList.ToString();
    }
}
