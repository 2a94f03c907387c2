/*
 * Gives a UI button press feedback by shrinking it to the min scale on pointer down and restoring
 * its scale on pointer up, with an optional menu click sound played through SoundController.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ButtonSize : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
	RectTransform rTransform;
	Image imageButton;

	public float minSizeX = 0.9f;
	public float minSizeY = 0.9f;
	public float normSizeX = 1f;
	public float normSizeY = 1f;

	public bool PlaySound = true;

	void Awake()
	{
		rTransform = GetComponent <RectTransform>();
		imageButton = GetComponent <Image>();

		// The inspector's norm values are overwritten with the scale the object has at load, so
		// the button returns to its scene scale.
		normSizeX = rTransform.localScale.x;
		normSizeY = rTransform.localScale.y;
	}

	void Start()
	{		
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// With PlaySound, sound plays on every pointer up, including after dragging off the button.
		rTransform.localScale = new Vector3 (normSizeX, normSizeY, normSizeY);			
		if (PlaySound) SoundController.GetInstance().PlaySingle(SoundController.SingleType.MENU_CLICK);
	}

	public void OnPointerDown(PointerEventData eventData)
	{		
		// Z takes the Y value here, as it also does on release.
		rTransform.localScale = new Vector3 (minSizeX, minSizeY, minSizeY);
	}
}
