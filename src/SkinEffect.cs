/*
 * Animates a layered skin sprite with big, middle, small, circle and user layers, using
 * AnimationCurves set in the Inspector, in three phases: start, stay and end. Each curve value is
 * added to a base scale of 1, or to the circle's scale captured in Awake. The middle and small
 * layers rotate each tick by their rotate curves. Each public entry point sets all three stop
 * flags to true, and the phase coroutines check these flags every tick. Each coroutine then clears
 * only its own flag when it starts. A start phase that runs its full time hands over to the stay
 * phase.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkinEffect : MonoBehaviour {

    [Header("[Main Elements]")]
    public SpriteRenderer Element_Big;
    public SpriteRenderer Element_Middle;
    public SpriteRenderer Element_Small;
    public SpriteRenderer Element_Circle;
    public SpriteRenderer Element_User;
    
    
    [Header("[List of the User Colors]")]
    public List<Color> ListColors;
  

    [Header("[Animation Curves Big]")]
    public AnimationCurve BigStartScale;
    public AnimationCurve BigScale;
        
    [Header("[Animation Curves Middle]")]
    public AnimationCurve MiddleRotate;
    public AnimationCurve MiddleStartScale;
    public AnimationCurve MiddleScale;

    [Header("[Animation Curves Small]")]
    public AnimationCurve SmallRotate;
    public AnimationCurve SmallStartScale;
    public AnimationCurve SmallScale;

    [Header("[Animation Curves Circle]")]
    public AnimationCurve CirlceScaleCurve;
    public AnimationCurve CirlceStartScaleCurve;
    public AnimationCurve CirlceAlphaCurve;
    public AnimationCurve CirlceAlphaCurve_2;
    public AnimationCurve CirlceEndAlphaCurve;
    public AnimationCurve CirlceEndScaleCurve;

    [Header("[Animation Curves Circle]")]
    Vector3 startCircleScale;
    public Color circleColor;

    [Header("[Animation Curves User]")]
    public AnimationCurve UserScale;


    /// <summary>
    /// Each flag is a stop request: true makes the matching phase loop break at its next check.
    /// </summary>
    private bool bool_Stay;
    private bool bool_Start;
    private bool bool_End;

    void Awake() {
        startCircleScale = Element_Circle.transform.localScale;
        circleColor = Element_Circle.color;
    }

    void Start() { 
        
    }

    public void StartUserEffect() {
        bool_Stay = true; bool_Start = true; bool_End = true;   
        // Coroutines are started by name, so renaming one of the methods breaks these calls
        // without a compile error.
        StartCoroutine("startScale");
    }
    public void EndUserEffect() {
        bool_Stay = true; bool_Start = true; bool_End = true;
        StartCoroutine("EndEffect");
    }
    public void StayUserEffect() {
        bool_Stay = true; bool_Start = true; bool_End = true;
        StartCoroutine("stayScaleAndRotate");
    }

    IEnumerator startScale() { 
        
        float maxTimer = 1.4f;
        float curTimer = 0f;
        Vector3 startScale = new Vector3(1f, 1f, 1f);
        bool_Start = false;

        // After each 0.01-second wait, curTimer grows only by the latest frame's deltaTime. The
        // 1.4-second span is therefore tracked in scaled frame time.
        while (curTimer < maxTimer) {
            if (bool_Start) break;
            Element_Big.transform.localScale = new Vector3(startScale.x + BigStartScale.Evaluate(curTimer), startScale.y + BigStartScale.Evaluate(curTimer), startScale.z);
            Element_Middle.transform.localScale = new Vector3(startScale.x + MiddleStartScale.Evaluate(curTimer), startScale.y + MiddleStartScale.Evaluate(curTimer), startScale.z);
            Element_Small.transform.localScale = new Vector3(startScale.x + SmallStartScale.Evaluate(curTimer), startScale.y + SmallStartScale.Evaluate(curTimer), startScale.z);

            // An inactive circle is switched on during this tick and animated from the next tick
            // onward.
            if (Element_Circle.gameObject.activeSelf) {
                Element_Circle.color = new Color(circleColor.r, circleColor.g, circleColor.b, circleColor.a + CirlceAlphaCurve_2.Evaluate(curTimer));
                Element_Circle.transform.localScale = new Vector3(startCircleScale.x + CirlceStartScaleCurve.Evaluate(curTimer), startCircleScale.y + CirlceStartScaleCurve.Evaluate(curTimer), startScale.z);
            }
            else Element_Circle.gameObject.SetActive(true);


            Element_Middle.transform.Rotate(Vector3.forward, MiddleRotate.Evaluate(curTimer));
            Element_Small.transform.Rotate(Vector3.forward, SmallRotate.Evaluate(curTimer));
            yield return new WaitForSeconds(0.01f);
            curTimer += Time.deltaTime;
        }
        // A start phase stopped early clears bool_Start and bool_Stay and does not continue. A
        // completed one chains into the stay phase.
        if (bool_Start) {
            bool_Start = false;
            bool_Stay = false;
        }
        else {
            StayUserEffect();
        }
    }
    IEnumerator stayScaleAndRotate() {
        // The 500-second cap bounds the loop. Otherwise it runs until a stop request sets
        // bool_Stay.
        float maxTimer = 500f;
        float curTimer = 0f;
        Vector3 startScale = new Vector3(1f,1f,1f);
        bool_Stay = false;    


        while (curTimer < maxTimer) {
            if (bool_Stay) break;
                Element_Big.transform.localScale = new Vector3(startScale.x + BigScale.Evaluate(curTimer), startScale.y + BigScale.Evaluate(curTimer), startScale.z);
            Element_Middle.transform.localScale = new Vector3(startScale.x + MiddleScale.Evaluate(curTimer), startScale.y + MiddleScale.Evaluate(curTimer), startScale.z);
            Element_Small.transform.localScale = new Vector3(startScale.x + SmallScale.Evaluate(curTimer), startScale.y + SmallScale.Evaluate(curTimer), startScale.z);
            Element_User.transform.localScale = new Vector3(startScale.x + UserScale.Evaluate(curTimer), startScale.y + UserScale.Evaluate(curTimer), startScale.z);
            Element_Circle.color = new Color(circleColor.r, circleColor.g, circleColor.b, circleColor.a + CirlceAlphaCurve.Evaluate(curTimer));
            Element_Circle.transform.localScale = new Vector3(startCircleScale.x + CirlceScaleCurve.Evaluate(curTimer), startCircleScale.y + CirlceScaleCurve.Evaluate(curTimer), startScale.z);
            Element_Middle.transform.Rotate(Vector3.forward, MiddleRotate.Evaluate(curTimer));
            Element_Small.transform.Rotate(Vector3.forward, SmallRotate.Evaluate(curTimer));
            yield return new WaitForSeconds(0.01f);
            curTimer += Time.deltaTime;
        }
        // The circle is hidden once the stay phase ends, whether by timeout or by a stop request.
        // The start and end phases turn it back on in their first tick.
        Element_Circle.gameObject.SetActive(false);
    }
    IEnumerator EndEffect() {
        Vector3 startScale = new Vector3(1f, 1f, 1f);
        // These locals shadow the Awake fields, so the end curves add to the circle's current
        // scale and colour rather than the original baseline.
        Vector3 startCircleScale = Element_Circle.transform.localScale;
        Color circleColor = Element_Circle.color;
        bool_End = false;
        float maxTimer = 1.3f;
        // Time runs backward from 1.3 to 0, so the start curves for big, middle and small are
        // sampled in reverse.
        float curTimer = maxTimer;

        while (curTimer > 0f) {
            if (bool_End) break;

            Element_Big.transform.localScale = new Vector3(startScale.x + BigStartScale.Evaluate(curTimer), startScale.y + BigStartScale.Evaluate(curTimer), startScale.z);
            Element_Middle.transform.localScale = new Vector3(startScale.x + MiddleStartScale.Evaluate(curTimer), startScale.y + MiddleStartScale.Evaluate(curTimer), startScale.z);
            Element_Small.transform.localScale = new Vector3(startScale.x + SmallStartScale.Evaluate(curTimer), startScale.y + SmallStartScale.Evaluate(curTimer), startScale.z);

            if (Element_Circle.gameObject.activeSelf) {
                Element_Circle.color = new Color(circleColor.r, circleColor.g, circleColor.b, circleColor.a + CirlceEndAlphaCurve.Evaluate(curTimer));
                Element_Circle.transform.localScale = new Vector3(startCircleScale.x + CirlceEndScaleCurve.Evaluate(curTimer), startCircleScale.y + CirlceEndScaleCurve.Evaluate(curTimer), startScale.z);
            }
            else Element_Circle.gameObject.SetActive(true);


            Element_Middle.transform.Rotate(Vector3.forward, MiddleRotate.Evaluate(curTimer));
            Element_Small.transform.Rotate(Vector3.forward, SmallRotate.Evaluate(curTimer));
            yield return new WaitForSeconds(0.01f);
            curTimer -= Time.deltaTime;
        }
    }
}
