/*
 * Shop tile for one skin with three display states. Lock shows the lock background and hides the
 * skin image, Open hides the background and the price markers, and Select shows the select
 * background with the skin. id_skin is the key the crystal bonus code reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemSkin : MonoBehaviour {

    public Text         price_txt;
    public Image        bg_img;
    public Image        skin_img;

    public GameObject   price_cristal_obj;
    public GameObject   price_distance_obj;
    public GameObject   price_auto_obj;
       

    public Sprite       lock_bg;
    public Sprite       open_bg;
    public Sprite       select_bg;

    public GameObject   shleif_effect;

    public Color        color_effect;

    public string       id_skin;

    public bool         isOpen = false;
    

    /// <summary>
    /// Only the background and skin image change here; the price markers keep whatever visibility
    /// they had.
    /// </summary>
    public void         Lock()
    {
        bg_img.sprite = lock_bg;

        skin_img.enabled = false;

        isOpen = false;
    }
    public void         Open()
    {
        bg_img.gameObject.SetActive(false);

        skin_img.enabled = true;
        
        isOpen = true;

        price_cristal_obj.SetActive(false);
        price_distance_obj.SetActive(false);
        price_auto_obj.SetActive(false);
    }
    public void         Select()
    {
        bg_img.sprite = select_bg;
        bg_img.gameObject.SetActive(true);

        skin_img.enabled = true;

        isOpen = true;

        price_cristal_obj.SetActive(false);
        price_distance_obj.SetActive(false);
        price_auto_obj.SetActive(false);
    }
}
