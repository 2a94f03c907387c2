// Stand-in for the Android plug-in that the game calls for ads, billing, analytics and Play Games.
// Answers come back on a later frame, as the phone's do; each shown ad, answered purchase, shown
// board, submitted score, popup and analytics event prints one line.
using System;
using System.Collections;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

namespace SA.Common.Pattern
{
    /// <summary>The plug-in's managers: one object each, made when first asked for.</summary>
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T _instance;

        public static T Instance => _instance ? _instance : _instance = new GameObject(typeof(T).Name).AddComponent<T>();
        public static bool IsDestroyed => !(_instance is null) && !_instance;

        protected void Later(Action answer) => StartCoroutine(NextFrame(answer));

        IEnumerator NextFrame(Action answer)
        {
            yield return null;
            answer();
        }
    }
}

public class AndroidGoogleAnalytics : Singleton<AndroidGoogleAnalytics>
{
    public void StartTracking() => Console.WriteLine("analytics: tracking started");
    public void SendTiming(string name, long time) => Console.WriteLine("analytics: timing " + name + " " + time);
    public void SetKey(string key, string value) => Console.WriteLine("analytics: key " + key + "=" + value);
    public void SendEvent(string category, string action, string label) =>
        Console.WriteLine("analytics: event " + category + "/" + action + "/" + label);
}

// ---------------------------------------------------------------- ads

public enum GADBannerSize { IAB_LEADERBOARD }

public class GoogleMobileAdBanner
{
    public int id;
    public bool IsOnScreen { get; private set; }
    public int x, y;

    public void Show() { IsOnScreen = true; Console.WriteLine("ad shown: banner " + id + " at " + x + "," + y); }
    public void Hide() => IsOnScreen = false;
    public void SetBannerPosition(int x, int y) { this.x = x; this.y = y; }
    public void Refresh() { if (IsOnScreen) Show(); }
}

public class AndroidAdMobController : Singleton<AndroidAdMobController>
{
    public event Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed;
    readonly Dictionary<int, GoogleMobileAdBanner> banners = new Dictionary<int, GoogleMobileAdBanner>();
    string bannerUnit, interstitialUnit;
    bool loaded;

    public void Init(string bannersUnitId) => bannerUnit = bannersUnitId;
    public void SetInterstisialsUnitID(string unitId) => interstitialUnit = unitId;

    public void LoadInterstitialAd() => Later(() => { loaded = true; OnInterstitialLoaded?.Invoke(); });

    /// <summary>Shows a loaded interstitial, which opens, then closes on a later frame.</summary>
    public void ShowInterstitialAd()
    {
        if (!loaded) return;
        loaded = false;
        Console.WriteLine("ad shown: interstitial " + interstitialUnit);
        Later(() => { OnInterstitialOpened?.Invoke(); Later(() => OnInterstitialClosed?.Invoke()); });
    }

    public GoogleMobileAdBanner CreateAdBanner(int x, int y, GADBannerSize size)
    {
        var banner = new GoogleMobileAdBanner { id = banners.Count + 1, x = x, y = y };
        banners[banner.id] = banner;
        banner.Show();
        return banner;
    }

    public void DestroyBanner(int id)
    {
        if (banners.TryGetValue(id, out GoogleMobileAdBanner banner)) banner.Hide();
        banners.Remove(id);
    }
}

// ---------------------------------------------------------------- billing

public class GooglePurchaseTemplate
{
    public string SKU;
}

public class BillingResult
{
    public bool isSuccess;
    public GooglePurchaseTemplate purchase;
}

public class AndroidInventory
{
    /// <summary>Owned purchases: a paid one stays here until it is consumed.</summary>
    public List<GooglePurchaseTemplate> Purchases = new List<GooglePurchaseTemplate>();
}

/// <summary>
/// Answers every purchase as not paid. Only a test's own call may set <see cref="pays"/> or add
/// owned purchases to the inventory.
/// </summary>
public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionProductPurchased, ActionProductConsumed,
        ActionBillingSetupFinished, ActionRetrieveProducsFinished;

    public AndroidInventory Inventory = new AndroidInventory();
    public bool pays;
    readonly List<string> products = new List<string>();

    public void AddProduct(string sku) => products.Add(sku);
    public void LoadStore() => Later(() => ActionBillingSetupFinished?.Invoke(new BillingResult { isSuccess = true }));
    public void RetrieveProducDetails() => Later(() => ActionRetrieveProducsFinished?.Invoke(new BillingResult { isSuccess = true }));

    public void Purchase(string sku)
    {
        bool paid = pays && products.Contains(sku);
        var purchase = new GooglePurchaseTemplate { SKU = sku };
        Later(() =>
        {
            if (paid) Inventory.Purchases.Add(purchase);
            Console.WriteLine("purchase answered: " + sku + (paid ? " paid" : " not paid"));
            ActionProductPurchased?.Invoke(new BillingResult { isSuccess = paid, purchase = purchase });
        });
    }

    public void Consume(string sku)
    {
        Later(() =>
        {
            GooglePurchaseTemplate owned = Inventory.Purchases.Find(p => p.SKU == sku);
            Inventory.Purchases.Remove(owned);
            ActionProductConsumed?.Invoke(new BillingResult { isSuccess = owned != null, purchase = owned });
        });
    }
}

// ---------------------------------------------------------------- Play Games

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }
public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL }
public enum AndroidDialogResult { YES, NO }

public class GooglePlayResult
{
    public bool IsSucceeded;
    public string Message = string.Empty;
}

public class GP_LeaderboardResult : GooglePlayResult { }

public class GooglePlayConnectionResult
{
    public int code;
    public bool IsSuccess => code == 0;
}

public class GPScore
{
    public long LongScore;
}

public class GPLeaderBoard
{
    internal GPScore score;
    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection) => score;
}

public class GooglePlayConnection : Singleton<GooglePlayConnection>
{
    public static event Action ActionPlayerConnected;
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived;
    public static GPConnectionState State { get; internal set; }

    public void Connect() => Connect(null);

    /// <summary>Always succeeds and reports the player connected.</summary>
    public void Connect(string account) => Later(() =>
    {
        State = GPConnectionState.STATE_CONNECTED;
        ActionConnectionResultReceived?.Invoke(new GooglePlayConnectionResult());
        ActionPlayerConnected?.Invoke();
    });
}

/// <summary>Play Games on one local board, whatever name or id it is asked by.</summary>
public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static event Action<GP_LeaderboardResult> ActionScoreSubmited;
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded;

    public List<string> deviceGoogleAccountList = new List<string>();
    public string loadedAuthToken = string.Empty;
    readonly GPLeaderBoard board = new GPLeaderBoard();

    /// <summary>
    /// The list here holds only the name of the user running the process, whereas the plug-in reads
    /// the Google accounts on the device.
    /// </summary>
    public void RetrieveDeviceGoogleAccounts() => deviceGoogleAccountList = new List<string> { Environment.UserName };
    /// <summary>
    /// The token is a random 32-digit hex string made on the spot, not an auth token from Google.
    /// </summary>
    public void LoadToken() => loadedAuthToken = Guid.NewGuid().ToString("N");
    public void LoadLeaderBoards() => Later(() => ActionLeaderboardsLoaded?.Invoke(new GooglePlayResult { IsSucceeded = true }));
    public GPLeaderBoard GetLeaderBoard(string id) => board;
    /// <summary>
    /// Resetting only clears the one local best score, whatever id is given.
    /// </summary>
    public void ResetLeaderBoard(string id) => board.score = null;
    public void ShowLeaderBoardsUI() => ShowLeaderBoard("all");
    public void ShowRequestsAccepDialog() => AN_PoupsProxy.showMessage("Requests", "none");
    /// <summary>
    /// The board shows the name and the kept best score, or 0 when no score has been submitted.
    /// </summary>
    public void ShowLeaderBoard(string name) => Console.WriteLine("board shown: " + name + " " + (board.score?.LongScore ?? 0));

    /// <summary>Keeps the best score on the board.</summary>
    public void SubmitScore(string name, long score)
    {
        if (board.score == null || board.score.LongScore < score) board.score = new GPScore { LongScore = score };
        Console.WriteLine("score submitted: " + name + " " + score);
        Later(() => ActionScoreSubmited?.Invoke(new GP_LeaderboardResult { IsSucceeded = true }));
    }
}

public class GooglePlusAPI : Singleton<GooglePlusAPI>
{
    public void ClearDefaultAccount() => GooglePlayConnection.State = GPConnectionState.STATE_DISCONNECTED;
}

public static class AN_PoupsProxy
{
    public static void showMessage(string title, string message) => Console.WriteLine("popup: " + title + " " + message);
}

public class AndroidMessage
{
    public static AndroidMessage Create(string title, string message)
    {
        AN_PoupsProxy.showMessage(title, message);
        return new AndroidMessage();
    }
}

public static class SA_StatusBar
{
    public static string text = string.Empty;
}
