/*
 * Destroys its own GameObject whenever AnimFinish is called.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {

	public void AnimFinish()
	{
		Destroy (gameObject);
	}
}
