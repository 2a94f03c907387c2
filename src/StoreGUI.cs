/*
 * Runs the store screen, with a skins tab and a crystals tab. A crystal purchase sends the lot id
 * with a "pay_" prefix to GoogleBillingManager, and BuyCristalsRecive adds the number left after
 * the prefix to StaticUserData.cristals. Skin ids are split on underscores: the second part is an
 * index into listSkins and into SaveGameManager.listDumpLevels, and the third part is a price or
 * the marker x or d. Saved skin states are 0 locked, 1 open and 2 selected, and they are matched
 * to listSkins by position, so the list order must match the saved order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class StoreGUI : MonoBehaviour
{
    public Animator anim;

    public GameObject tab_skins;
    public GameObject tab_cristals;

    public Text cistals_tab_skin;
    public Text cistals_tab_cristals;

    /// <summary>
    /// Every skin into store
    /// </summary>
	public List<ItemSkin> listSkins = new List<ItemSkin> ();

	public void BuyCristals(string _id_lot)
	{
        GoogleBillingManager.purchase("pay_" + _id_lot);
	}

    /// <summary>
    /// The id from the purchase sets the amount, so "pay_100" adds 100 crystals; a non-numeric
    /// remainder makes int.Parse throw before any state changes.
    /// </summary>
    public void BuyCristalsRecive(string _id)
    {
        _id = _id.Replace("pay_", string.Empty);
        StaticUserData.cristals += int.Parse(_id);
        GUIManager.GetInstance().gui_play.UpdatePlayParams();
        cistals_tab_cristals.text = StaticUserData.cristals.ToString();
    }

    public void BuySkin(string _id_lot)
    {
        // A skin the user already owns is only selected and costs nothing.
        foreach (ItemSkin _item in listSkins)
            if (_item.isOpen && _item.id_skin == _id_lot)
            {
                SelectSkin(_id_lot);
                return;
            }

        // An id such as "circle_3_50" splits into circle, 3 and 50, which give listSkins index 3
        // and a price of 50.
        string[] _split = _id_lot.Split(new string[] { "_" }, System.StringSplitOptions.RemoveEmptyEntries);

        // Ids whose price part is x or d cannot be bought here, and the call does nothing for
        // them.
        if (_split[2] == "x" || _split[2] == "d")
            return;


        // With too few crystals the shop is opened through OpenShop(true) and nothing is charged.
        if (StaticUserData.cristals < int.Parse(_split[2]))
        {
            GUIManager.GetInstance().OpenShop(true);
            return;
        }

        StaticUserData.cristals -= int.Parse(_split[2]);
        GUIManager.GetInstance().gui_play.UpdatePlayParams();
        cistals_tab_cristals.text = StaticUserData.cristals.ToString();

        listSkins[int.Parse(_split[1])].Open();
        // Saving state 1 for this index marks the skin as open, and UpdateSkinsStore then re-reads
        // the states for all items.
        SaveGameManager.s_SaveGameManager.SaveSkins(int.Parse(_split[1]), 1);

        UpdateSkinsStore();
    }

    /// <summary>
    /// Shows one tab and hides the other; only the skins tab refreshes the item states.
    /// </summary>
    public void InitTab(bool _isCristals = false)
    {
        if (_isCristals)
        {
            tab_skins.SetActive(false);
            tab_cristals.SetActive(true);
            cistals_tab_cristals.text = "x " + StaticUserData.cristals;
        }
        else
        {
            tab_skins.SetActive(true);
            tab_cristals.SetActive(false);
            UpdateSkinsStore();
        }
    }

    public void BackToSkinsTab()
    {
        InitTab(false);
    }

    private void UpdateSkinsStore()
    {
        cistals_tab_skin.text = "x " + StaticUserData.cristals;

        // Item i is paired with listDumpLevels[i]; a value other than 0, 1 or 2 leaves the item as
        // it is.
        for (int i = 0; i < listSkins.Count; i++)
        {
            if (SaveGameManager.s_SaveGameManager.listDumpLevels[i] == 0)
                listSkins[i].Lock();
            else if (SaveGameManager.s_SaveGameManager.listDumpLevels[i] == 1)
                listSkins[i].Open();
            else if (SaveGameManager.s_SaveGameManager.listDumpLevels[i] == 2)
                listSkins[i].Select();
        }
    }

    /// <summary>
    /// Applies the matching open skin to Generator's user, saves state 2 for its index and plays
    /// the select sound; every other item goes back to the open or locked look.
    /// </summary>
    public void SelectSkin(string _id_skin)
    {
        foreach (ItemSkin _item in listSkins)
        {
            if (_item.isOpen && _item.id_skin == _id_skin)
            {
                _item.Select();
                Generator.GetInstance().GetUser().SetupSkin(_id_skin);
                Generator.GetInstance().current_user_skin = _item;

                string[] _split = _item.id_skin.Split(new string[] { "_" }, System.StringSplitOptions.RemoveEmptyEntries);
                SaveGameManager.s_SaveGameManager.SaveSkins(int.Parse(_split[1]), 2);
                SoundController.GetInstance().PlaySingle(SoundController.SingleType.SKIN_SELECT);
            }
            else if (_item.isOpen)
                _item.Open();
            else
                _item.Lock();
        }
    }

    /// <summary>
    /// Linear search by id, returning null when no item has that id.
    /// </summary>
    public ItemSkin GetItemSkinAtID(string _id_skin)
    {
        foreach (ItemSkin _item in listSkins)
        {
            if (_item.id_skin == _id_skin)
                return _item;
        }

        return null;
    }

    /// <summary>
    /// Picks an unopened "x" skin by score band: below 100 gives circle_1_x, 100 to 299 gives
    /// circle_15_x, and 300 or more gives circle_20_x. A score of 150 therefore looks for
    /// circle_15_x, and the method returns null if that skin is already open or not in the list.
    /// </summary>
    public ItemSkin GetItemSkinAtFindPrice()
    {
        foreach (ItemSkin _item in listSkins)
        {
            if (_item.id_skin.Contains("x") && !_item.isOpen)
            {
                if (StaticUserData.score < 100 && _item.id_skin == "circle_1_x")
                    return _item;
                else
                {
                    if (StaticUserData.score < 300 && StaticUserData.score >= 100 && _item.id_skin == "circle_15_x")
                        return _item;
                    else
                    {
                        if (StaticUserData.score >= 300 && _item.id_skin == "circle_20_x")
                            return _item;
                    }
                }
            }
        }

        return null;
    }
}
