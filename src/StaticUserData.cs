/*
 * Keeps player scores and progress in static fields; setting cristals or progress_open_block also
 * saves the new value through SaveGameManager immediately.
 */
using UnityEngine;

public static class StaticUserData  
{
	public static int best_score;
	public static int total_score;
	public static int score = 0;

	public static int donate_level;

	static int _cristals;
	public static int cristals
	{
		set 
		{
			_cristals = value;

			SaveGameManager.s_SaveGameManager.SaveGold (_cristals);
		}

		get 
		{
			return _cristals;
		}
	}

	static int _progress_open_block;

	public static int progress_open_block
	{
		set 
		{
			_progress_open_block = value;

			// Clamps the value to 0–85 before saving; for example, setting 90 stores and saves 85.
			if (_progress_open_block < 0) 
			{
				_progress_open_block = 0;
			}

			if (_progress_open_block > 85) 
			{
				_progress_open_block = 85;
			}

			SaveGameManager.s_SaveGameManager.SaveProgressOpenLevel (_progress_open_block);
		}

		get 
		{
			return _progress_open_block;
		}
	}
}
