/*
 * Controls the player's object: its position, its skin and its trail particles. SetupUser places
 * it at a height chosen by RespawnPosition and then applies a skin found in the store's skin list.
 * The skin's trail is spawned as a child, and Update lowers the trail's start alpha while
 * isShleif_alphasmooth is set; StartMove stops the fade and restores the alpha to 1. Mouse down
 * and up report this transform, or null, to Core as the touched user.
 */
using UnityEngine;

using Enums;

public class UserPoint : MonoBehaviour 
{
    [HideInInspector]
    public ParticleSystem effect_shleif;
    [HideInInspector]
    public ParticleSystem effect_subshleif;
    public ParticleSystem effect_expl_cristal;

    public SpriteRenderer circle_effect_spr;

    public AnimationUser user_anim_start;
    public AnimationUser user_anim_idle;
    public AnimationUser user_anim_finish;

    public Transform tr;
    public SpriteRenderer spr;

    /// <summary>
    /// While true, the trail's start alpha drops by Time.deltaTime each frame, so it goes from 1 to
    /// 0 in about one second.
    /// </summary>
    private bool isShleif_alphasmooth;

    void OnMouseDown()
    {
        Core.GetInstance().SetTouchUser(tr);
    }

    void OnMouseUp()
    {
        Core.GetInstance().SetTouchUser(null);
    }

    void Update()
    {
        if (isShleif_alphasmooth && effect_shleif != null)
        {
            // startColor only affects newly emitted particles, so the trail fades as each new
            // particle is born dimmer.
            effect_shleif.startColor = new Color(effect_shleif.startColor.r,
                               effect_shleif.startColor.g,
                               effect_shleif.startColor.b,
                               effect_shleif.startColor.a - Time.deltaTime);

            if (effect_subshleif != null)
                effect_subshleif.startColor = new Color(effect_subshleif.startColor.r,
                                                        effect_subshleif.startColor.g,
                                                        effect_subshleif.startColor.b,
                                                        effect_subshleif.startColor.a - Time.deltaTime);
            

            // Only the main trail's alpha ends the fade; the sub-emitter fades in step with it.
            if (effect_shleif.startColor.a <= 0.0f)
            {
                isShleif_alphasmooth = false;
            }
        }
    }

    public void SetupUser(string _skin, RespawnPosition _resp)
    {
        // TOP sets y to 4.3, CENTER sets y to -1, and BOTTOM or NONE sets y to -5; x is reset to 0
        // and z is kept.
        if (_resp == RespawnPosition.TOP)
            tr.position = new Vector3(0.0f, 4.3f, tr.position.z);
        else if (_resp == RespawnPosition.CENTER)
            tr.position = new Vector3(0.0f, -1f, tr.position.z);
        else
            tr.position = new Vector3(0.0f, -5.0f, tr.position.z);

        SetupSkin(_skin);
    }

    public void SetupSkin(string _skin)
    {
        ItemSkin _itemSkin =  GUIManager.GetInstance().gui_store.GetItemSkinAtID(_skin);

        // An unknown skin id changes nothing, so the current sprite and trail stay.
        if (_itemSkin != null)
        {
            Generator.GetInstance().current_user_skin = _itemSkin;

            spr.sprite = _itemSkin.skin_img.sprite;
            circle_effect_spr.color = _itemSkin.color_effect;

            // The previous trail object is destroyed before the new skin's trail replaces it.
            if (effect_shleif != null)
                Destroy(effect_shleif.gameObject);

            if (_itemSkin.shleif_effect != null)
            {
                effect_shleif = ((GameObject)Instantiate(_itemSkin.shleif_effect, Vector3.zero, Quaternion.identity)).GetComponent<ParticleSystem>();

                // A child named SubEmitter, if there is one, fades together with the main trail.
                Transform subemitter_tr = effect_shleif.transform.FindChild("SubEmitter");
                if (subemitter_tr != null)
                {
                    effect_subshleif = subemitter_tr.GetComponent<ParticleSystem>();
                }

                // Passing false keeps the zero spawn offset as the local position, so the trail
                // sits on the user.
                effect_shleif.transform.SetParent(tr, false);
                // A new trail begins fading at once and keeps fading until StartMove is called.
                isShleif_alphasmooth = true;
            }
        }
    }

    public void StartPause()
    {
        // Pausing fades the trail and enables the start animation.
        isShleif_alphasmooth = true;

        user_anim_start.enabled = true;
    }

    public void StartMove()
    {
        isShleif_alphasmooth = false;

        user_anim_start.DisableSinchron();
        user_anim_idle.DisableSinchron();
        user_anim_finish.DisableSinchron();

        if (effect_shleif != null)
            effect_shleif.startColor = new Color(effect_shleif.startColor.r, effect_shleif.startColor.g, effect_shleif.startColor.b, 1.0f);

        if (effect_subshleif != null)
            effect_subshleif.startColor = new Color(effect_subshleif.startColor.r, effect_subshleif.startColor.g, effect_subshleif.startColor.b, 1.0f);
    }

    public void SetPosUser(Vector3 _Pos)
    {
        // Moves only in x and y; z is kept.
        tr.position = new Vector3(_Pos.x, _Pos.y, tr.position.z);
    }

    public Vector3 GetPosUser()
    {
        return tr.position;
    }
}
