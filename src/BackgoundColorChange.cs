/*
 * Cycles the background color: after nextColorTimer seconds a coroutine picks a random color from
 * ListColors, blends Bg_1 toward it over ChangeColorTimer seconds while copying its RGB to
 * Light_Bg, waits again and repeats. Meanwhile Update, while StartColorAnim is set, pulses Bg_1's
 * alpha with AlphaCurve and copies Bg_1's whole color onto Bg_2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BackgoundColorChange : MonoBehaviour
{
	[Header("[Main Elements]")]	
	public SpriteRenderer Bg_1;
	public SpriteRenderer Bg_2;
	public SpriteRenderer Light_Bg;

	[Header("[List of the Colors for Bacground]")]	
	public List<Color> ListColors;
	[Header("[Animation Curves]")]
	public AnimationCurve AlphaCurve;

	public float ChangeColorTimer;
	public float nextColorTimer;

	Color startColor;
	SpriteRenderer curSprite_bg_1;
	SpriteRenderer curSprite_bg_2;

	float timeAtCurve;
	int lastIndex;
	float startAlpha = 1f;

	public bool StartColorAnim = true;

	void Awake()
	{
		curSprite_bg_1 = Bg_1;
		curSprite_bg_2 = Bg_2;
		startColor = Bg_1.color;
	}

	// Use this for initialization
	void Start ()
	{
		Invoke ("StartChangeColor", nextColorTimer);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (StartColorAnim) 
		{			
			// Alpha is 1 plus the curve value, so a curve value of -0.3 gives alpha 0.7.
			curSprite_bg_1.color = new Color (curSprite_bg_1.color.r,curSprite_bg_1.color.g,curSprite_bg_1.color.b, startAlpha+AlphaCurve.Evaluate (timeAtCurve));
			curSprite_bg_2.color = curSprite_bg_1.color;
		}

		timeAtCurve += Time.deltaTime;
	}

	public void StartChangeColor()
	{
		StartCoroutine ("changeColor");
	}

	IEnumerator changeColor()
	{		
		int randomIndex = BetterRandom ();
		float maxTimer = ChangeColorTimer;
		Color newColor = curSprite_bg_1.color;

		float curTimer = 0;
		// Progress is curTimer / maxTimer; for example, with ChangeColorTimer 2 and curTimer 0.5
		// the color is a quarter of the way from the starting color to the target.
		while (curTimer < maxTimer) 
		{
			curSprite_bg_1.color = Color.Lerp (newColor, ListColors [randomIndex], curTimer / maxTimer);
			curSprite_bg_1.color = new Color (curSprite_bg_1.color.r,curSprite_bg_1.color.g,curSprite_bg_1.color.b, startAlpha+AlphaCurve.Evaluate (timeAtCurve));


			Light_Bg.color = new Color (curSprite_bg_1.color.r,curSprite_bg_1.color.g,curSprite_bg_1.color.b,Light_Bg.color.a);
			yield return new WaitForSeconds (0.01f);
			curTimer += Time.deltaTime;
		}

		yield return new WaitForSeconds (nextColorTimer);
		// Calling StartChangeColor starts a fresh coroutine, so the cycle repeats for as long as
		// the object runs.
		StartChangeColor ();
	}

	public int BetterRandom()
	{
		int index = Random.Range (0, ListColors.Count);

		// Rerolls at most twice to avoid repeating the previous color, so a repeat is still
		// possible, and with a single color it is certain.
		if (lastIndex == index) 
		{
			index = Random.Range (0, ListColors.Count);
			if (lastIndex == index) 
			{
				index = Random.Range (0, ListColors.Count);						
			}
		}

		lastIndex = index;

		return lastIndex;
	}
}
