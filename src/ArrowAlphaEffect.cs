/*
 * Fades alpha along moveCurveA from the moment of enabling, applying it to whichever of a
 * SpriteRenderer, an Image or a CanvasGroup is present on the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArrowAlphaEffect : MonoBehaviour 
{
	[Header ("Альфа")]
	public AnimationCurve moveCurveA;
	public float timeAtCurve;

	Color startLocalColor;

	SpriteRenderer spr;
	Image img;
	CanvasGroup cnvg;

	void Awake()
	{
		spr = GetComponent <SpriteRenderer> ();
		img = GetComponent <Image> ();
		cnvg = GetComponent <CanvasGroup> ();

		if(spr!=null)
		{
			startLocalColor = spr.color;
		}

		// With both a SpriteRenderer and an Image present, the Image's color becomes the base RGB
		// for both.
		if(img!=null)
		{
			startLocalColor = img.color;
		}
	}
	void OnEnable()
	{
		timeAtCurve = 0f;
	}

	void Update()
	{
		// Time is never clamped, so after the last key the curve's wrap mode sets the alpha.
		timeAtCurve+= Time.deltaTime;

		if(spr!=null)
		{			
			spr.color = new Color (startLocalColor.r,startLocalColor.g,startLocalColor.b,moveCurveA.Evaluate (timeAtCurve));
		}

		if (img != null) 
		{
			img.color = new Color (startLocalColor.r,startLocalColor.g,startLocalColor.b,moveCurveA.Evaluate (timeAtCurve));
		}

		if (cnvg != null) 
		{
			cnvg.alpha = moveCurveA.Evaluate (timeAtCurve);
		}


	}
}
