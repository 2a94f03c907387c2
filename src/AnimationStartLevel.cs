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

		// Deactivating the object stops this coroutine, so each enable clears every alpha and
		// restarts the loader from sprite 0.
		StartCoroutine (RotateLoader ());
	}

	/// <summary>
	/// Lights a five-sprite fading tail ending at idFirst and moves it one sprite every 0.1 s,
	/// forever. Negative offsets wrap by adding Count, e.g. Count 8, idFirst 1 gives ids 1, 0, 7,
	/// 6, 5.
	/// </summary>
	IEnumerator RotateLoader()
	{
		int idFirst = 0;

		while (true) 
		{
			int curFirstId = idFirst;
			int curSecodId = idFirst-1;
			int curThirdId = idFirst-2;
			int curFousrId = idFirst-3;
			int curFiveId = idFirst-4;

			if (curSecodId < 0) 
			{
				curSecodId = listRenderer.Count+(idFirst-1);
			}

			if (curThirdId < 0) 
			{
				curThirdId = listRenderer.Count+(idFirst-2);
			}

			if (curFousrId < 0) 
			{
				curFousrId = listRenderer.Count+(idFirst-3);
			}

			if (curFiveId < 0) 
			{
				curFiveId = listRenderer.Count+(idFirst-4);
			}


			listRenderer [curFirstId].color = new Color (listRenderer [curFirstId].color.r, listRenderer [curFirstId].color.g, listRenderer [curFirstId].color.b, 1f);
			listRenderer [curSecodId].color = new Color (listRenderer [curSecodId].color.r, listRenderer [curSecodId].color.g, listRenderer [curSecodId].color.b, 0.8f);
			listRenderer [curThirdId].color = new Color (listRenderer [curThirdId].color.r, listRenderer [curThirdId].color.g, listRenderer [curThirdId].color.b, 0.6f);
			listRenderer [curFousrId].color = new Color (listRenderer [curFousrId].color.r, listRenderer [curFousrId].color.g, listRenderer [curFousrId].color.b, 0.3f);
			// The fifth slot goes back to 0 so the sprite leaving the tail disappears.
			listRenderer [curFiveId].color = new Color (listRenderer [curFiveId].color.r, listRenderer [curFiveId].color.g, listRenderer [curFiveId].color.b, 0f);

			idFirst += 1;

			if (idFirst == listRenderer.Count) 
			{
				idFirst = 0;
			}
			yield return new WaitForSeconds (0.1f);
		}
	}
}
