/*
 * Scrolls two stacked background sprites downward at 0.5 units per second while active, moving a
 * sprite that has fallen below -2 back up to 11.84. A static instance set in Awake lets other code
 * start, pause, resume or reset the scroll.
 */
using UnityEngine;

public class BackgroundEffect : MonoBehaviour
{
	public GameObject bg_sprite_1;
	public GameObject bg_sprite_2;

	float speed_bg_move = 0.5f;
	bool isMoveBgs;

	static BackgroundEffect instance;

	Transform tr;
	Transform tr_bg_1;
	Transform tr_bg_2;

	public static BackgroundEffect GetInstance()
	{
		return instance;
	}
	void Awake()
	{
		instance = this;
		tr_bg_1 = bg_sprite_1.transform;
		tr_bg_2 = bg_sprite_2.transform;
		tr = transform;
	}

	void Update()
	{
		if (isMoveBgs) 
		{			
			tr_bg_1.localPosition += new Vector3 (0, -speed_bg_move, 0) * Time.deltaTime;
			tr_bg_2.localPosition += new Vector3 (0, -speed_bg_move, 0) * Time.deltaTime;


			// A sprite is moved up only once both are below 0, and at most one per frame; from the
			// ToStartBg positions, bg_1 is moved up when it has fallen about 11.84 units, as bg_2
			// crosses 0.
			if (tr_bg_1.localPosition.y < 0) 
			{				
				if (tr_bg_2.localPosition.y < 0) 
				{					
					if (tr_bg_1.localPosition.y < -2) 
					{						
						tr_bg_1.localPosition = new Vector3 (0, 11.84f, tr_bg_1.localPosition.z);
					} 
					else
					if (tr_bg_2.localPosition.y < -2) 
					{						
						tr_bg_2.localPosition = new Vector3 (0, 11.84f, tr_bg_2.localPosition.z);
					}
				}

			}

		}
	}

	public void DeactiveMoveBg()
	{
		isMoveBgs = false;
	}

	/// <summary>
	/// Resets both positions before moving, unlike ActiveMoveBg_Continue, which resumes from
	/// wherever the scroll stopped.
	/// </summary>
	public void ActiveMoveBg_Start()
	{
		tr_bg_1.localPosition = new Vector3(0,0,tr_bg_1.localPosition.z);
		tr_bg_2.localPosition = new Vector3(0,11.84f,tr_bg_2.localPosition.z);

		isMoveBgs = true;
	}

	public void ActiveMoveBg_Continue()
	{
		isMoveBgs = true;
	}

	public void ToStartBg()
	{
		tr_bg_1.localPosition = new Vector3(0,0,tr_bg_1.localPosition.z);
		tr_bg_2.localPosition = new Vector3(0,11.84f,tr_bg_2.localPosition.z);
	}
}
