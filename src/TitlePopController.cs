/*
 * Hides its game object four seconds after each enable; Invoke finds Deactive by name.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePopController : MonoBehaviour {
	public Text title;
	public Text reward;

	void OnEnable(){
		Invoke ("Deactive", 4);
	}

	void Deactive(){
		gameObject.SetActive (false);
	}
}
