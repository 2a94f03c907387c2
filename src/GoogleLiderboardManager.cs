/*
 * Connects to Google Play games services and shows or submits to one leaderboard. Awake hooks the
 * connection and score events, and OnDestroy unhooks them while those services still exist. The
 * connect button connects when not connected and shows the leaderboard otherwise. The first
 * successful connection also shows it, but later reconnects do not. Loading scores attaches a
 * one-shot handler that reports the player's all-time global score in a popup and in the status
 * bar.
 */
using UnityEngine;

public class GoogleLiderboardManager : MonoBehaviour {
		/// <summary>
		/// Set on the first player connection and never cleared, so only that connection opens the
		/// leaderboard.
		/// </summary>
		bool isConnect = false;

		int score = 100;
	
	//==================================
	// const 
	//==================================
	const string LEADERBOARD_NAME = "leaderboard_best_scores";
	
	const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	public  static GoogleLiderboardManager instance;
	
	
	public static GoogleLiderboardManager GetInstance()
	{
		return instance;
	}
	
	void Awake () 
	{
		instance = this;
		
		GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
		
		GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
		GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
	}
	
	void Start () 
	{
		
	}
	
	void OnDestroy() {
		if(!GooglePlayConnection.IsDestroyed)
		{ 	
			GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
			GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
		}
		
		if(!GooglePlayManager.IsDestroyed) {
			GooglePlayManager.ActionScoreSubmited -= OnScoreSubmited;
		}
	}
		
		
		public void ConncetButtonPress() {
		if(GooglePlayConnection.State != GPConnectionState.STATE_CONNECTED) {
			GooglePlayConnection.Instance.Connect();
		} else {
			showLeaderBoard();
		}
	}
	
	
		
		private void GetAccs() {
		GooglePlayManager.Instance.RetrieveDeviceGoogleAccounts();
	}
	
	private void RetrieveToken() {
		GooglePlayManager.Instance.LoadToken();
	}
	
	
		
		
		private void showLeaderBoardsUI() {
		GooglePlayManager.Instance.ShowLeaderBoardsUI();
	}
	
	/// <summary>
	/// If the player's all-time global score is already cached, nothing is loaded; otherwise the
	/// one-shot handler is attached before the load starts.
	/// </summary>
	private void loadLeaderBoards() {
		GPLeaderBoard board = GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID);
		GPScore score = board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		if(score != null) {
			return;
		} 
		
		GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
		GooglePlayManager.Instance.LoadLeaderBoards();
	}
		
	public void showLeaderBoard() {
		
		GooglePlayManager.Instance.ShowLeaderBoard(LEADERBOARD_NAME);
	}
		
		
		
		/// <summary>
		/// Submits under LEADERBOARD_NAME, the identifier showLeaderBoard also uses, while loading
		/// and reset use LEADERBOARD_ID.
		/// </summary>
		public void submitScore(int _score) {
		
	
		
		
		GooglePlayManager.Instance.SubmitScore(LEADERBOARD_NAME, _score);

	}
	
	
		
	private void ResetBoard() {
		GooglePlayManager.Instance.ResetLeaderBoard(LEADERBOARD_ID);
	}
	
	
		
		private void OpenInbox() {
		GooglePlayManager.Instance.ShowRequestsAccepDialog();
	}
	
	
		
		public void clearDefaultAccount() {
		GooglePlusAPI.Instance.ClearDefaultAccount();
	}
	
	
		
		
		//--------------------------------------
		//  EVENTS
		//--------------------------------------
		
		
		
		
		private void OnLeaderBoardsLoaded(GooglePlayResult result) {
		// Detaches itself so each load call produces one report.
		GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
		
		if(result.IsSucceeded) {
			// A successful load that lacks the board is reported in a popup and returns before any
			// score is read.
			if(GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID) == null) {
				AN_PoupsProxy.showMessage("Leader boards loaded", LEADERBOARD_ID + " not found in leader boards list");
				return;
			}
			
			SA_StatusBar.text = "leaderboard_best_scores  score  " + GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID).GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore.ToString();

			AN_PoupsProxy.showMessage("leaderboard_best_scores  score", GooglePlayManager.Instance.GetLeaderBoard(LEADERBOARD_ID).GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore.ToString());
			
			
		} else {
			SA_StatusBar.text = result.Message;
			AN_PoupsProxy.showMessage("Leader-Boards Loaded error: ", result.Message);
		}
	}
		
		
		
		private void OnScoreSubmited(GP_LeaderboardResult result) {
	}
		
		
		
		
		private void OnPlayerConnected() {
			if(!isConnect)
			{
				isConnect = true;
				
				showLeaderBoard();
			}
	}
		
		
		private void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
		// Only failures are reported, together with the numeric result code.
		if(!result.IsSuccess) {
			AndroidMessage.Create("Cnnection failed with code: ", result.code.ToString());
		}
	}
		
		private void SighDialogComplete(AndroidDialogResult res) {
		if(res ==  AndroidDialogResult.YES) {
			// On YES, connects with the first account in the device list.
			GooglePlayConnection.Instance.Connect(GooglePlayManager.Instance.deviceGoogleAccountList[0]);
		}
	}
		
		
		private void ActionOAuthTokenLoaded(string token) {
		AN_PoupsProxy.showMessage("Token Loaded", GooglePlayManager.Instance.loadedAuthToken);
	}
}
