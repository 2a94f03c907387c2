/*
 * Runs a looping loader effect over a list of sprite renderers: each enable makes every renderer
 * fully transparent, then a coroutine moves a fully opaque head one step along the list every 0.1
 * seconds, with a fading trail behind it that wraps around the end of the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AnimationStartLevel : MonoBehaviour
{
	public List<SpriteRenderer> listRenderer = new List<SpriteRenderer>();


	// Use this for initialization
	void OnEnable ()
	{
		for (int i = 0; i < listRenderer.Count; i++) 
		{
			listRenderer [i].color = new Color (listRenderer [i].color.r, listRenderer [i].color.g, listRenderer [i].color.b, 0f);
		}

		// Each enable starts a new coroutine whose head begins at index 0.
		StartCoroutine (RotateLoader ());
	}

	IEnumerator RotateLoader()
	{
		int idFirst = 0;

		while (true) 
		{
			int curFirstId = idFirst;
			int curSecondId = idFirst-1;
			int curThirdId = idFirst-2;
			int curFourthId = idFirst-3;
			int curFifthId = idFirst-4;

			// Indices behind the head wrap to the end of the list; for example, with 8 renderers
			// and idFirst 1, the second is 8+(1-1)=8... no wrap, while the third is 8+(1-2)=7.
			if (curSecondId < 0) 
			{
				curSecondId = listRenderer.Count+(idFirst-1);
			}

			if (curThirdId < 0) 
			{
				curThirdId = listRenderer.Count+(idFirst-2);
			}

			if (curFourthId < 0) 
			{
				curFourthId = listRenderer.Count+(idFirst-3);
			}

			if (curFifthId < 0) 
			{
				curFifthId = listRenderer.Count+(idFirst-4);
			}


			// Alphas fall 1, 0.8, 0.6, 0.3 from the head backwards, and the fifth is set to 0 so
			// the tail is erased as the head advances.
			listRenderer [curFirstId].color = new Color (listRenderer [curFirstId].color.r, listRenderer [curFirstId].color.g, listRenderer [curFirstId].color.b, 1f);
			listRenderer [curSecondId].color = new Color (listRenderer [curSecondId].color.r, listRenderer [curSecondId].color.g, listRenderer [curSecondId].color.b, 0.8f);
			listRenderer [curThirdId].color = new Color (listRenderer [curThirdId].color.r, listRenderer [curThirdId].color.g, listRenderer [curThirdId].color.b, 0.6f);
			listRenderer [curFourthId].color = new Color (listRenderer [curFourthId].color.r, listRenderer [curFourthId].color.g, listRenderer [curFourthId].color.b, 0.3f);
			listRenderer [curFifthId].color = new Color (listRenderer [curFifthId].color.r, listRenderer [curFifthId].color.g, listRenderer [curFifthId].color.b, 0f);

			idFirst += 1;

			// After the last renderer the head returns to index 0.
			if (idFirst == listRenderer.Count) 
			{
				idFirst = 0;
			}
			yield return new WaitForSeconds (0.1f);
		}
	}
}
