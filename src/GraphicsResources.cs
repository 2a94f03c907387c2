/*
 * Holds gameplay sprites and a color behind a static instance set in Awake, and maps bonus ids to
 * skin sprites.
 */
using UnityEngine;

public class GraphicsResources : MonoBehaviour
{
	[Header("GAMEPLAY")]												//gameplay
	public Sprite slow_bonus;

	public Sprite skin_bonus_1;
	public Sprite skin_bonus_2;
	public Sprite skin_bonus_3;

	public Color color_slow_bonus;

	///////////////////////////////////////////////////Private
	static GraphicsResources instance;

	public static GraphicsResources GetInstance()
	{
		return instance;
	}
	void Awake()
	{
		instance = this;
	}

	public Sprite GetSkinBonus(string _id)
	{
		if (_id == "circle_1_x") 
		{
			return skin_bonus_1;
		}
		if (_id == "circle_15_x") 
		{
			return skin_bonus_2;
		}
		if (_id == "circle_20_x") 
		{
			return skin_bonus_3;
		}	

		// Any unmatched id, including null, falls back to the first skin.
		return skin_bonus_1;
	}
}
