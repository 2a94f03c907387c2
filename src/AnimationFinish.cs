/*
 * Deactivates its own GameObject whenever AnimFinish is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationFinish : MonoBehaviour
{
	public void AnimFinish()
	{
		gameObject.SetActive(false);
	}
}
