using UnityEngine;

public class GoogleAnalyticsManager : MonoBehaviour {



// Use this for initialization
void Awake () {
		AndroidGoogleAnalytics.Instance.StartTracking ();

		}

	// Use this for initialization
	void Start () {
		// Time.time is truncated to whole seconds.
		AndroidGoogleAnalytics.Instance.SendTiming ("App Started", (long)Time.time);
		AndroidGoogleAnalytics.Instance.SetKey ("SCREEN", "MAIN");
	

		}

}
