/*
 * Loads premium skin prices from a text resource, fills the premium and veteran shop grids with
 * one SkinGridItem per skin, and keeps the selected skin in step with the saved choice in Items. A
 * selection is stored as a 1-based id plus a type code (0 for premium, 1 for veteran), or as id -1
 * for the default skin. ChangeMySkin, CancelMySkin and BuySkin update that choice, the affected
 * grid cells and the skin button in the GUI. GetRandomSkin draws a weighted random skin.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The sprite set for one skin; a grid cell shows topuz in its flail image and deadMass in its rope
/// image, and Player uses deadMass for its pickups.
/// </summary>
[System.Serializable]
public class Skin
{
	public Sprite car;
	public Sprite topuz;
	public Sprite deadMass;
	public Texture2D line;
}

public class SkinManager : MonoBehaviour {

    public List<Skin> skins;
    public List<Skin> skinsPremium;
    public List<Skin> skinsVeteran;

    public static SkinManager instance;

    public GameObject skinGridPrefab;

    public List<SkinGridItem> premiumSkinItems;
    public RectTransform premiumSkinGrid;

    public List<SkinGridItem> veteranSkinItems;
    public RectTransform veteranSkinGrid;

    public Skin defaultSkin;

    public Skin selectedSkin;
    
    TextAsset costAsset;
    string[] costArray;
    public List<int> costs;


    // Use this for initialization
    void Awake () {
		instance = this;
	}

    void Start()
    {
        #region primativeCoins.txt
        costAsset = Resources.Load("primativeCoins") as TextAsset;
        // Each line holds one price, in grid order. int.Parse throws on an empty line, so a
        // trailing blank line fails, and there must be at least as many lines as premium skins.
        costArray = costAsset.text.Split('\n');

        for (int i = 0; i < costArray.Length; i++)
        {
            costs.Add(int.Parse(costArray[i]));
        }
        #endregion

        // Each cell adds 455 to the grid width, so four premium skins make it 1820 wide.
        premiumSkinGrid.sizeDelta = new Vector2(0, 674);
        veteranSkinGrid.sizeDelta = new Vector2(0, 674);

        for (int i = 0; i < skinsPremium.Count; i++)
        {
            GameObject go = Instantiate(skinGridPrefab);
            go.transform.SetParent(premiumSkinGrid.transform);
            go.transform.localScale = Vector3.one;
            premiumSkinGrid.sizeDelta += new Vector2(455, 0);

            // Ids start at 1 and level labels step by 5: the third cell gets id 3 and the label
            // Level 15.
            go.GetComponent<SkinGridItem>().Fill(skinsPremium[i], SkinType.premium, i + 1, costs[i], ((i+1) * 5).ToString());

            premiumSkinItems.Add(go.GetComponent<SkinGridItem>());
        }

        for (int i = 0; i < skinsVeteran.Count; i++)
        {
            GameObject go = Instantiate(skinGridPrefab);
            go.transform.SetParent(veteranSkinGrid.transform);
            go.transform.localScale = Vector3.one;
            veteranSkinGrid.sizeDelta += new Vector2(455, 0);

            go.GetComponent<SkinGridItem>().Fill(skinsVeteran[i], SkinType.veteran, i + 1, 10000, ((i + 1) * 5).ToString());

            veteranSkinItems.Add(go.GetComponent<SkinGridItem>());
        }

        if (Items.lastSelectedSkinID == -1)
        {
            selectedSkin = defaultSkin;
        }
        else
        {
            // Restores the saved choice by turning its 1-based id back into a list index.
            if(Items.lastSelectedSkinTypeIndex == 0)
            {
                selectedSkin = premiumSkinItems[Items.lastSelectedSkinID - 1].skin;
                premiumSkinItems[Items.lastSelectedSkinID - 1].SetAsCancel();
            }
            else  if (Items.lastSelectedSkinTypeIndex == 1)
            {
                selectedSkin = veteranSkinItems[Items.lastSelectedSkinID - 1].skin;
                veteranSkinItems[Items.lastSelectedSkinID - 1].SetAsCancel();
            }

        }

        GameManager.instance.guiManager.SetSkinButtonUI(selectedSkin);
    }

    public Skin GetRandomSkin()
    {
        // Range(0, 100) gives 0 to 99: below 15 (15%) returns the default, 15 to 69 (55%) a
        // premium skin, and 70 to 99 (30%) a veteran skin. Each list must be non-empty.
        int _chance = Random.Range(0, 100);
        
        if(_chance < 15)
        {
            return defaultSkin;
        }
        else if (_chance < 70)
        {
            return skinsPremium[Random.Range(0, skinsPremium.Count)];
        }
        else
        {
            return skinsVeteran[Random.Range(0, skinsVeteran.Count)];
        }
    }

    public void ChangeMySkin(int _skinID, int _typeId)
    {
        // The previously selected cell goes back to its use button before the new one shows
        // cancel, so at most one cell offers cancel.
        if(Items.lastSelectedSkinID != -1)
        {
            if (Items.lastSelectedSkinTypeIndex == 0)
            {
                premiumSkinItems[Items.lastSelectedSkinID - 1].SetAsUse();
            }
            else if (Items.lastSelectedSkinTypeIndex == 1)
            {
                veteranSkinItems[Items.lastSelectedSkinID - 1].SetAsUse();
            }
            
        }

        Items.lastSelectedSkinID = _skinID;
        Items.lastSelectedSkinTypeIndex = _typeId;

        if (Items.lastSelectedSkinTypeIndex == 0)
        {
            selectedSkin = premiumSkinItems[Items.lastSelectedSkinID - 1].skin;
            premiumSkinItems[Items.lastSelectedSkinID - 1].SetAsCancel();
        }
        else if (Items.lastSelectedSkinTypeIndex == 1)
        {
            selectedSkin = veteranSkinItems[Items.lastSelectedSkinID - 1].skin;
            veteranSkinItems[Items.lastSelectedSkinID - 1].SetAsCancel();
        }

        GameManager.instance.guiManager.SetSkinButtonUI(selectedSkin);
    }

    public void CancelMySkin()
    {
        if (Items.lastSelectedSkinID != -1)
        {
            if (Items.lastSelectedSkinTypeIndex == 0)
            {
                premiumSkinItems[Items.lastSelectedSkinID - 1].SetAsUse();
            }
            else if (Items.lastSelectedSkinTypeIndex == 1)
            {
                veteranSkinItems[Items.lastSelectedSkinID - 1].SetAsUse();
            }
        }

        Items.lastSelectedSkinID = -1;
        selectedSkin = defaultSkin;
        GameManager.instance.guiManager.SetSkinButtonUI(selectedSkin);
    }

    public void BuySkin(SkinGridItem newSkinItem)
    {
        if(Items.coinCountPlayerHas >= newSkinItem.cost)
        {
            Items.coinCountPlayerHas -= newSkinItem.cost;
            // Appends to the premium unlock list, which matches Fill showing buy only on premium
            // cells; the trailing underscore closes the id.
            Items.unlockedPrimativeSkins += (newSkinItem.skinId + "_");

            ChangeMySkin(newSkinItem.skinId, (int)newSkinItem.type);
        }
        else
        {
            // Without enough coins, only the coin purchase panel opens and nothing else changes.
            GameManager.instance.guiManager.coinBuyPanel.SetActive(true);
        }
    }
}
