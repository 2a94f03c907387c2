/*
 * Builds an endless vertical track from level block prefabs, keeping a pool of hidden blocks and a
 * list of active ones placed 10 units apart. Awake waits until the skin and save manager exist,
 * loads the prefabs into the pool and starts a run. UpdateProgress is then called as the camera
 * moves: it tracks the block nearest the camera, and once the player has entered a second new
 * block it recycles the lowest block and places a random one above the highest. InitRespawn
 * records where the player was destroyed, and ContinueGame rebuilds the track around the block
 * that was current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class Generator : MonoBehaviour
{	
	/// <summary>
	/// Pool of loaded but hidden blocks; blocks move between this list and listInWorksLevelBlocks
	/// and are never held by both.
	/// </summary>
	List<LevelBlock>			listBufferLevelBlocks = new List<LevelBlock>();
	/// <summary>
	/// Active blocks on the track. UpdateProgress and the highest/lowest lookups read element 0, so
	/// this list must not be empty when they run.
	/// </summary>
	List<LevelBlock>			listInWorksLevelBlocks = new List<LevelBlock>();

    public ItemSkin current_user_skin;
    public GameObject userInstantiate;
    public GameObject cristalInstantiate;

	public bool				 isContinueGame;
    private LevelBlock		 start_level_block;
    private LevelBlock		 current_level_block; 
	private Enums.RespawnPosition respawn_gameover;

	private UserPoint 		 mc_User;
	
	static Generator              instance;
	
			
	public static Generator GetInstance()
	{
		return instance;
	}
	void Awake ()
	{
		instance = this;

        StartCoroutine(WaitLoadProgress());
    }
    /// <summary>
    /// Polls every 0.1 s until the skin is assigned and the save manager exists. Then it loads
    /// prefabs 0 to 8 + donate_level into the pool and starts a fresh run at block 0 with the user
    /// paused.
    /// </summary>
    IEnumerator WaitLoadProgress()
    {
        while (current_user_skin == null || SaveGameManager.s_SaveGameManager == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        LoadLevelsFromResources(0, 9 + StaticUserData.donate_level);
        InitStartGame(0, Enums.RespawnPosition.CENTER, current_user_skin.id_skin);
        GetInstance().GetUser().StartPause();
    }
    public LevelBlock GetLevelFromResources(int _index)
    {   
        // Prefabs are found by index; a missing index gives null, which LoadLevelsFromResources
        // skips, so gaps in the numbering are tolerated.
        Object _srcPrefab = Resources.Load("LevelPrefabs/level_block_"+_index, typeof(GameObject));
        if (_srcPrefab != null)
        {
            GameObject _instance = Instantiate(_srcPrefab) as GameObject;
            return _instance.GetComponent<LevelBlock>();
        }
        return null;
    }
    public void LoadLevelsFromResources(int num_start_levels, int num_finish_levels)
    {
        for (int i = num_start_levels; i < num_finish_levels; i++)
        {
            LevelBlock level_block = GetLevelFromResources(i);
            if (level_block != null)
            {
                // The id is the prefab index, which FindBlock, the ignore lists and progress
                // tracking compare against.
                level_block.id_block = i;
                listBufferLevelBlocks.Add(level_block);
                level_block.gameObject.SetActive(false);
            }
        }
    }
    public void InitStartGame(int _idBlockStart, Enums.RespawnPosition _resp, string _user_skin)
	{
        // Every active block goes back to the pool first, so any id can be found again below.
        ClearLevelsGame();

        LevelBlock block_start = FindBlock(_idBlockStart);
        block_start.SetPosBlock(0);

        // The block left just before is kept out of the random picks, so it is still in the pool
        // when ContinueGame looks for it.
        List<int> _ignore_ids = new List<int>();
        _ignore_ids.Add(id_previous_level);

        LevelBlock block_1 = GetRandomBlock(_ignore_ids);
        block_1.SetPosBlock(10);

        _ignore_ids = new List<int>();
        _ignore_ids.Add(id_previous_level);
        LevelBlock block_2 = GetRandomBlock(_ignore_ids);
        block_2.SetPosBlock(20);

        GetUser().SetupUser(_user_skin, _resp);
		
		float start_pos = 0;
		// Any respawn other than CENTER is a continue: the camera starts at the user's current y
		// and the score is kept. CENTER resets the score and starts the camera at 0.
		if(_resp != Enums.RespawnPosition.CENTER)
		{
			start_pos = GetUser().GetPosUser().y;

            isContinueGame = true;
        }
		else
		{
            StaticUserData.score = 0;
            GUIManager.GetInstance().UpdateScoresGUI();

            isContinueGame = false;
        }
		
		Core.GetInstance().SetPosCamera(start_pos);
        Core.GetInstance().isGameLoaded = true;

        // Tracking restarts at the start block, so the next block change counts as the first.
        _level_complete = 0;
        _current_block = _idBlockStart;
    }
    private int _level_complete;

    private int _current_block;
    private int id_previous_level;

    public void UpdateProgress()
    {
        // Picks the active block whose y is nearest the camera; on a tie the earlier one in the
        // list is kept.
        float camera_pos = Core.GetInstance().GetPosCamera();
        float distance_to_coord = Mathf.Abs(listInWorksLevelBlocks[0].GetPosBlock() - camera_pos);

        current_level_block = listInWorksLevelBlocks[0];
        foreach (LevelBlock _level_block in listInWorksLevelBlocks)
        {
            if (Mathf.Abs(_level_block.GetPosBlock() - camera_pos) < distance_to_coord)
            {
                current_level_block = _level_block;
                distance_to_coord = Mathf.Abs(_level_block.GetPosBlock() - camera_pos);
            }
        }
        UpdateTrackProgress();
    }

    /// <summary>
    /// Runs only when the nearest block changes. The first change after a start raises the count to
    /// 1 and adds nothing; each later change reaches 2, drops back to 1, places a random block 10
    /// above the highest and pools the lowest. Example: blocks at 0, 10, 20; reaching 10 gives 1,
    /// reaching 20 gives 2, so a block goes to 30 and the one at 0 is pooled.
    /// </summary>
    void UpdateTrackProgress()
    {
        if (_current_block != current_level_block.id_block)
        {
            id_previous_level = _current_block;

            _current_block = current_level_block.id_block;
            _level_complete++;

            if (_level_complete == 2)
            {
                _level_complete = 1;
                float y_coord = GetFirstBlockFromWork().GetPosBlock() + 10;
                // An empty ignore list lets any non-start pooled block be picked, including the
                // one just left.
                LevelBlock level_block = GetRandomBlock(new List<int>());
                level_block.SetPosBlock(y_coord);

                RemoveLastBlockFromWork();
            }
        }
    }
    /// <summary>
    /// Moves the pooled block with this id to the active list and shows it, or returns null if it
    /// is not pooled. The removal inside the loop is followed at once by return, so enumeration
    /// does not go on.
    /// </summary>
    LevelBlock FindBlock(int _id)
    {
        foreach (LevelBlock level_block in listBufferLevelBlocks)
        {
            if (level_block.id_block == _id)
            {
                listBufferLevelBlocks.Remove(level_block);
                listInWorksLevelBlocks.Add(level_block);

                level_block.gameObject.SetActive(true);

                return level_block;
            }
        }
        return null;
    }
    LevelBlock GetRandomBlock(List<int> _ignore_ids)
    {
        // Tries up to 100 random pool indices, skipping start blocks and ignored ids; returns null
        // if every try is skipped.
        for (int i = 0; i < 100; i++)
        {
            int rand_id = Random.Range(0, listBufferLevelBlocks.Count);
            LevelBlock block_ = listBufferLevelBlocks[rand_id];

            if (block_.isStartBlock) continue;
            if (_ignore_ids.Contains(block_.id_block)) continue;
            
            listBufferLevelBlocks.Remove(block_);
            listInWorksLevelBlocks.Add(block_);

            block_.gameObject.SetActive(true);
			
			bool is_mirror = false;
			// Orientation is reset first so a recycled block does not keep a flip drawn on an
			// earlier use.
			block_.transform.localRotation = Quaternion.Euler(0, 0, 0);
			foreach(Transform st_tr in block_.listSpawnsCristals)
			{
				st_tr.localRotation = Quaternion.Euler(0, 0, 0);
			}
			
			if(block_.isMirror)
			if(Random.Range(0,2) == 0)
			{	
				is_mirror = true;
				// A 180° z turn flips the block. Its crystal spawn points get the same local 180°,
				// which cancels the parent's turn so crystals stay upright.
				block_.transform.localRotation = Quaternion.Euler(0, 0, 180);
				foreach(Transform st_tr in block_.listSpawnsCristals)
				{
					st_tr.localRotation = Quaternion.Euler(0, 0, 180);
                }
			}
			// Reflect turns the block 180° about y and keeps the z flip if one was drawn; each
			// flip has a 1 in 2 chance.
			if(block_.isReflect)
			if(Random.Range(0,2) == 0)
			{
				if(is_mirror)
				{
					block_.transform.localRotation = Quaternion.Euler(0, 180, 180);
                }
                else
				{
					block_.transform.localRotation = Quaternion.Euler(0, 180, 0);
				}

			}

            return block_;
        }
        return null;
    }
    /// <summary>
    /// Returns the lowest active block to the pool, hides it and gives its id.
    /// </summary>
    int RemoveLastBlockFromWork()
    {
        LevelBlock block_ = GetLastBlockFromWork();

        listBufferLevelBlocks.Add(block_);
        listInWorksLevelBlocks.Remove(block_);

        block_.gameObject.SetActive(false);

        return block_.id_block;
    }
    /// <summary>
    /// Highest y among active blocks; GetLastBlockFromWork below finds the lowest.
    /// </summary>
    LevelBlock GetFirstBlockFromWork()
    {
        LevelBlock block_return = listInWorksLevelBlocks[0];
        foreach (LevelBlock block_ in listInWorksLevelBlocks)
        {
            if (block_.GetPosBlock() > block_return.GetPosBlock())
            {
                block_return = block_;
            }
        }
        return block_return;
    }
    LevelBlock GetLastBlockFromWork()
    {
        LevelBlock block_return = listInWorksLevelBlocks[0];
        foreach (LevelBlock block_ in listInWorksLevelBlocks)
        {
            if (block_.GetPosBlock() < block_return.GetPosBlock())
            {
                block_return = block_;
            }
        }
        return block_return;
    }

	
	/// <summary>
	/// Example: with the current block at 10 and destruction at y 11.5, 11.5 &lt; 12 gives BOTTOM,
	/// and 12 or above gives TOP. Nothing is recorded before a current block is known.
	/// </summary>
	public	void			InitRespawn(Vector3 _destroy_pos)
	{
		if(current_level_block != null)
		{
			if(current_level_block.GetPosBlock() + 2 > _destroy_pos.y)
			{
				respawn_gameover = Enums.RespawnPosition.BOTTOM;
			}
			else
			{
				respawn_gameover = Enums.RespawnPosition.TOP;
			}
		}
	}
    /// <summary>
    /// True before any block has been tracked, as well as on a start block.
    /// </summary>
    public  bool            IsCurrentLevelStart()
    {
        if (current_level_block != null && current_level_block.isStartBlock == false)
        {
            return false;
        }
        return true;
    }
    public  void            ContinueGame()
	{
		isContinueGame = true;
		
        ResetTriggers();

        GUIManager.GetInstance().gui_play.right_panel_anim.SetTrigger("show");

        GetInstance().GetUser().StartPause();

        // The block the player was on becomes the new base at 0, with fresh blocks at 10 and 20.
        // This must run before FindBlock, because InitStartGame pools every block and keeps the
        // previous id out of the random picks.
        GetInstance().InitStartGame(current_level_block.id_block, respawn_gameover, current_user_skin.id_skin);
        
        // Puts the block left just before back underneath at -10.
        LevelBlock old_block = FindBlock(id_previous_level);
        old_block.SetPosBlock(-10);
		
		SoundController.GetInstance().PlaySingle(SoundController.SingleType.MENU_SHOW);
    }

    public void ResetTriggers()
    {
        GUIManager.GetInstance().gui_play.right_panel_anim.ResetTrigger("show");
        GUIManager.GetInstance().gui_play.right_panel_anim.ResetTrigger("hide");
    }

	void					ClearLevelsGame()
	{
		foreach(LevelBlock block_ in listInWorksLevelBlocks)
		{
			listBufferLevelBlocks.Add(block_);
			block_.gameObject.SetActive(false);
		}
		listInWorksLevelBlocks.Clear();
	}
    /// <summary>
    /// Instantiates the user prefab on first use and reuses it afterwards.
    /// </summary>
    public  UserPoint       GetUser()
	{
		if(mc_User == null)
		{
            GameObject _instance = Instantiate(userInstantiate);

            mc_User = _instance.GetComponent<UserPoint>();
		}
		return mc_User;
	}
}
