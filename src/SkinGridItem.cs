/*
 * One cell in a skin shop grid. Fill shows the skin's sprites, cost and level and reveals a single
 * action button based on its type and unlock state. The button handlers forward to SkinManager,
 * which later switches the cell between its use and cancel states.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinGridItem : MonoBehaviour
{
    public Skin skin;
    public SkinType type;
    public int skinId;

    public Text coinTxt;
    public Text levelTxt;

    public GameObject useBtn;
    public GameObject cancelBtn;
    public GameObject buyBtn;
    public GameObject lockedBtn;

    public int cost;

    public Image car;
    public Image rope;
    public Image flail;

    public void Fill(Skin _skin, SkinType _type, int id, int _cost, string levelNumber)
    {
        skin = _skin;
        type = _type;
        skinId = id;
        cost = _cost;

        coinTxt.text = cost.ToString();
        levelTxt.text = "Level " + levelNumber;

        useBtn.SetActive(false);
        cancelBtn.SetActive(false);
        buyBtn.SetActive(false);
        lockedBtn.SetActive(false);

        car.sprite = skin.car;
        flail.sprite = skin.topuz;
        rope.sprite = skin.deadMass;

        if (type == SkinType.veteran)
        {
            // Unlock lists keep ids between underscores, so wrapping the id keeps 1 from matching
            // inside _12_.
            if (Items.unlockedExperienceSkins.Contains("_" + skinId.ToString() + "_"))
            {
                useBtn.SetActive(true);
            }
            else
            {
                lockedBtn.SetActive(true);
            }
        }
        else if (type == SkinType.premium)
        {
            if (Items.unlockedPrimativeSkins.Contains("_" + skinId.ToString() + "_"))
            {
                useBtn.SetActive(true);
            }
            else
            {
                // A premium skin that is not unlocked can be bought, while a locked veteran skin
                // only shows the locked button; any other type leaves all four buttons hidden.
                buyBtn.SetActive(true);
            }
        }
    }

    public void SetAsUse()
    {
        useBtn.SetActive(true);
        cancelBtn.SetActive(false);
        buyBtn.SetActive(false);
        lockedBtn.SetActive(false);
    }

    public void SetAsCancel()
    {
        useBtn.SetActive(false);
        cancelBtn.SetActive(true);
        buyBtn.SetActive(false);
        lockedBtn.SetActive(false);
    }

    public void Select()
    {
        // The int value of type must match SkinManager's codes: 0 for premium and 1 for veteran.
        SkinManager.instance.ChangeMySkin(skinId, (int)type);
    }

    public void Cancel()
    {
        SkinManager.instance.CancelMySkin();
    }

    public void Buy()
    {
        SkinManager.instance.BuySkin(this);
    }
}
