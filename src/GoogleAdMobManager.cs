/*
 * Drives AdMob ads through AndroidAdMobController: one interstitial that is reloaded after every
 * close and shown on every second request, and one banner that is created on demand and later
 * moved, shown or hidden. A stored PlayerPrefs Ads value of 1 skips setup and blocks showing.
 */
using UnityEngine;

 
public class GoogleAdMobManager : MonoBehaviour {
	
	
	public GoogleMobileAdBanner				banner1;
	
	
	const  string MY_BANNERS_AD_UNIT_ID = "YOUR_BANNER_AD_UNIT_ID";
	const  string MY_INTERSTISIALS_AD_UNIT_ID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
	
	bool  IsInterstisialsAdReady = false;
	bool  IsInterstisialsAdOpen = false;
	
		
	static GoogleAdMobManager instance;
		
	int		counter = 2;
	
	public static GoogleAdMobManager GetInstance()
	{
		return instance;
	}
	void Awake ()
	{
		instance = this;
	}
	// Use this for initialization
	void Start () {
	
		if(PlayerPrefs.GetInt("Ads", 0)==1)
		{
			return;
		}
		
		AndroidAdMobController.Instance.Init (MY_BANNERS_AD_UNIT_ID);
		AndroidAdMobController.Instance.SetInterstisialsUnitID(MY_INTERSTISIALS_AD_UNIT_ID);
		
		
		AndroidAdMobController.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
		AndroidAdMobController.Instance.OnInterstitialOpened += OnInterstisialsOpen;
		AndroidAdMobController.Instance.OnInterstitialClosed += OnInterstisialsClosed;
		LoadInterstitialAd();
	}
	
	/// <summary>
	/// True while the banner is on screen or an interstitial is open.
	/// </summary>
	public bool  IsAdsOpened()
	{
		if(banner1 != null && banner1.IsOnScreen == true)
		{
			return true;
		}
		
		if(IsInterstisialsAdOpen)
		{
			return true;
		}
		
		return false;
	}
	
	public bool  IsAdsReady()
	{

		if(IsInterstisialsAdReady)
		{
			return true;
		}
		
		return false;
	}
		
	public void LoadInterstitialAd() {
		AndroidAdMobController.Instance.LoadInterstitialAd ();
	}
	
	public void ShowInterstitialAd(){
		if(PlayerPrefs.GetInt("Ads", 0)==1)
		{
			return;
		}
		
		// The counter starts at 2, so calls alternate: the first leaves 1 and shows nothing, and
		// the second reaches 0, shows and resets to 2. Readiness is not checked here.
		counter--;
		if(counter == 0)
		{
			counter = 2;
			AndroidAdMobController.Instance.ShowInterstitialAd ();
		}
	}
		
	/// <summary>
	/// A banner that already exists is moved to the new position and shown rather than created
	/// again.
	/// </summary>
	public void CreateBannerCustomPos(int _x, int _y)
	{
		if(banner1 != null)
		{
			BannerShow(_x,_y);
			return;
		}
		
		banner1 = AndroidAdMobController.Instance.CreateAdBanner (_x, _y, GADBannerSize.IAB_LEADERBOARD);
	}

	public void BannerHide()
	{
		if(banner1 == null)
		{
			return;
		}
		
		banner1.Hide();
	}	

	public void BannerShow()
	{
		if(banner1 == null || PlayerPrefs.GetInt("Ads", 0)==1)
		{
			return;
		}
		
		banner1.Show();
	}	

    void BannerShow(int _x, int _y)
    {
        if (banner1 == null)
        {
            return;
        }

        banner1.SetBannerPosition(_x, _y);
        banner1.Show();
    }
    
	
	void BannerRefresh()
	{
		banner1.Refresh ();
	}
	
	
	public void BannerDestrouy()
	{
		
		AndroidAdMobController.Instance.DestroyBanner (banner1.id);
		banner1 = null;
	}
	
	
	void OnBannerLoaded (GoogleMobileAdBanner eventBanner) {
	}
	
	
	
	
	void OnInterstisialsLoaded () {
		IsInterstisialsAdReady = true;
	}
	
	/// <summary>
	/// Opening uses up the loaded ad, so readiness stays cleared until the reload started on close
	/// completes.
	/// </summary>
	void OnInterstisialsOpen () {
		IsInterstisialsAdOpen = true;
		IsInterstisialsAdReady = false;
	}
	
	void OnInterstisialsClosed () {
		IsInterstisialsAdOpen = false;
		
		LoadInterstitialAd();
	}
		
}
