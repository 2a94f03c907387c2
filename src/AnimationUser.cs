/*
 * Drives a sprite's x and y scale along animCurvePutIn, and optionally its alpha along
 * animCurveAlpha, while chaining instances of itself: a non-looping start animation enables
 * script_idle and disables itself when its time passes lenghtAnim, and after DisableSinchron it
 * hands over to script_finish once the x scale dips below 0.98, or at once for start or finish
 * instances.
 */
using UnityEngine;

public class AnimationUser : MonoBehaviour {

	public AnimationCurve animCurvePutIn;

	public AnimationUser script_idle;
	public AnimationUser script_finish;


	public float lenghtAnim;
	public float timeAtCurve;

	public bool isStart;
	public bool isLoop;
	public bool isFinish;

	[Space]
	public AnimationCurve animCurveAlpha;
	public bool isAlpha;

	//////////////////////////////Private

	bool isSinchronize;

	Transform tr;

	SpriteRenderer spr;


	void Awake()
	{
		tr = GetComponent <Transform>();
		spr = GetComponent <SpriteRenderer>();
		timeAtCurve = lenghtAnim;
	}
	void Update()
	{
		

		if (isAlpha) 
		{
			spr.color = new Color (spr.color.r,spr.color.g,spr.color.b, animCurveAlpha.Evaluate (timeAtCurve));
		}

		if (isSinchronize) 
		{
			if (tr.localScale.x < 0.98f || isStart || isFinish) 
			{
				isSinchronize = false;
				script_finish.enabled = true;
				this.enabled = false;
			}
		}

			


		// Looping instances keep advancing past lenghtAnim, so the curve's own wrap mode decides
		// what plays after its last key.
		if (timeAtCurve < lenghtAnim || isLoop) 
		{
			timeAtCurve += Time.deltaTime;

			tr.localScale = new Vector3 (animCurvePutIn.Evaluate (timeAtCurve), animCurvePutIn.Evaluate (timeAtCurve), tr.localScale.z);

			if (timeAtCurve > lenghtAnim) 
			{
				if (isStart) 
				{
					if (!isLoop) 
					{
						script_idle.enabled = true;
						this.enabled = false;
					}
				}
					

				if (isFinish) 
				{
					this.enabled = false;
				}
			}

		}

	}

	/// <summary>
	/// Each enable restarts the curve from 0 and cancels any pending handover.
	/// </summary>
	void OnEnable()
	{
		isSinchronize = false;
		timeAtCurve = 0;
	}

	public void DisableSinchron()
	{
		isSinchronize = true;
	}
}
