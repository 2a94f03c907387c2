/*
 * Fetches promo banner data and a team name from a remote host. Awake stores the singleton and
 * appends os_type and accaunt_type to the two base URLs, so those fields must already be set when
 * Awake runs. Init then starts both downloads. The instruction text is parsed into BunnerData
 * entries, each entry loads its icon in its own coroutine, and after each icon load Core's play
 * GUI is asked to refresh the banners.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One banner entry; icon_sprite stays null until its icon download succeeds.
/// </summary>
public class BunnerData
{
    public Sprite icon_sprite;

    public string icon_url;
    public string game_url;
    public string version;
}

public class URLController : MonoBehaviour
{
    [HideInInspector]
    public string team_name = string.Empty;

    public string application_id;
    public string os_type;
    public string accaunt_type;

    [HideInInspector]
    public List<BunnerData> listBunnerDatas = new List<BunnerData>();

    private string url_instruction = "http://promo-host.example/PeldaBexBunnerInstruction_";
    private string url_team_name = "http://promo-host.example/PeldaBexName_";

    private static URLController instance;

    /// <summary>
    /// Returns null until some instance has run Awake.
    /// </summary>
    public static URLController GetInstance()
    {
        return instance;
    }

    private void Awake()
    {
        instance = this;

        url_instruction += os_type;
        url_team_name += accaunt_type;
    }

    public void Init()
    {
        StartCoroutine(LoadInstruction());
        StartCoroutine(LoadTeamName());
    }

    IEnumerator LoadTeamName()
    {
        WWW www = new WWW(URLAntiCacheRandomizer(url_team_name));
        yield return www;

        // A failed or empty response leaves team_name empty.
        if (string.IsNullOrEmpty(www.error) && www.text != string.Empty)
        {
            team_name = www.text;
        }
    }

    IEnumerator LoadInstruction()
    {
        WWW www = new WWW(URLAntiCacheRandomizer(url_instruction));
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string _result = www.text;
            // Each non-empty line is one record with fields split by ^: application id, version,
            // OS type, icon URL and game URL.
            string[] _strings = _result.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

            for (int i = 0; i < _strings.Length; i++)
            {
                string[] _datas = _strings[i].Split(new string[] { "^" }, System.StringSplitOptions.RemoveEmptyEntries);

                // Lines without exactly five non-empty fields, or meant for another app or OS, are
                // skipped.
                if (_datas.Length == 5 && (_datas[0] == application_id && _datas[2] == os_type)) 
                {
                    BunnerData _bd = new BunnerData();
                    _bd.icon_url = _datas[3];
                    _bd.game_url = _datas[4];
                    _bd.version = _datas[1];
                    listBunnerDatas.Add(_bd);

                    StartCoroutine(LoadTextureBunner(_bd.icon_url));
                }
            }
        }
    }

    IEnumerator LoadTextureBunner(string _url)
    {
        WWW www = new WWW(_url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Texture2D _texture = www.texture;
            // Every entry that shares this icon URL gets the sprite, with its pivot at the
            // bottom-left.
            foreach (BunnerData _bd in listBunnerDatas)
            {
                if (_bd.icon_url == _url)
                {
                    _bd.icon_sprite = Sprite.Create(_texture, new Rect(0, 0, _texture.width, _texture.height), new Vector2(0, 0));
                }
            }
        }

        // The refresh runs even when the download failed.
        if (Core.GetInstance() != null)
            Core.GetInstance().mc_PlayGUI.UpdateBunners();
    }

    /// <summary>
    /// Appends ?p= and two random numbers joined as text, so 4500000 and 72 give ?p=450000072 and
    /// each request URL differs.
    /// </summary>
    private string URLAntiCacheRandomizer(string url)
    {
        string antiCache = string.Empty;

        antiCache += Random.Range(1000000, 8000000).ToString();
        antiCache += Random.Range(10, 8000).ToString();

        string result_url = url + "?p=" + antiCache;

        return result_url;
    }
}
