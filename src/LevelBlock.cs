/*
 * One track segment, placed on the vertical axis by y alone and given a new random crystal each
 * time it is placed. The generator reads isStartBlock, isMirror and isReflect to decide how the
 * block may be picked and flipped.
 */
using UnityEngine;
using System.Collections.Generic;




public class LevelBlock : MonoBehaviour 
{
	public 	bool 							isStartBlock = false;
	
	public 	int 							id_block = -1;

    public  bool                            isMirror = false;
    public  bool                            isReflect = false;

    public List<Transform>          		listSpawnsCristals = new List<Transform>();

    List<GameObject>						listCristals = new List<GameObject>();

	Transform tr;


    void Awake ()
	{
		tr = transform;
	}
    /// <summary>
    /// x and z are forced to 0, so all blocks line up in one column.
    /// </summary>
    public void SetPosBlock(float _yPos)
    {
		transform.position = new Vector3(0,_yPos,0);
		RespawnCristals();
    }
    public float GetPosBlock()
    {
        return transform.position.y;
    }
    
	public void  RespawnCristals()
    {
        // Crystals from the previous placement are destroyed, so a recycled block holds at most
        // one.
        foreach (GameObject _cristal in listCristals)
        {
            Destroy(_cristal);
        }

        listCristals.Clear();

        int rand_id = Random.Range(0, listSpawnsCristals.Count);
		// Integer Range excludes its upper bound, so this matches only when there are no spawn
		// points, because Range(0, 0) returns 0.
		if(rand_id == listSpawnsCristals.Count)
		{
			return;
		}
		
		
		Transform spawn_tr = listSpawnsCristals[rand_id];

        spawn_tr.position = new Vector3(spawn_tr.position.x, spawn_tr.position.y, -1);

        GameObject _instance = (GameObject)Instantiate(Generator.GetInstance().cristalInstantiate, Vector3.zero, Quaternion.identity);
        _instance.transform.SetParent(spawn_tr, false);

        listCristals.Add(_instance);

        // 5 in 100 crystals become slow bonuses. Of the rest, 1 in 200 becomes a skin bonus if the
        // store returns a skin, about 0.475% overall.
        if (Random.Range(0, 100) < 5)
        {
            _instance.GetComponent<SpriteRenderer>().sprite = GraphicsResources.GetInstance().slow_bonus;
            _instance.GetComponent<SpriteRenderer>().color = GraphicsResources.GetInstance().color_slow_bonus;
            _instance.name = "slow";
        }
        else
        {
            if (Random.Range(0, 200) < 1)
            {
                ItemSkin _skin = GUIManager.GetInstance().gui_store.GetItemSkinAtFindPrice();

                if (_skin != null)
                {
                    _instance.name = _skin.id_skin;
                    _instance.GetComponent<SpriteRenderer>().sprite = GraphicsResources.GetInstance().GetSkinBonus(_skin.id_skin);
                }
            }
        }
        
    }
	
}
