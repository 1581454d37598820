/*
 * Counts kills and eaten masses during a game. At game over it shows the statistics and works out
 * the XP earned; once the reward choice is made, it adds that XP to the saved level progress in
 * Items. Level limits come from a text resource, where line n is the XP needed to leave level n.
 * Level-ups unlock one veteran skin per five levels. ResetValuesForStart must be called at each
 * game start, since otherwise the counters and earnedXP keep growing.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class XpManager : MonoBehaviour
{

    public int KillCount
    {
        get { return _killCount; }
        private set { _killCount = value; }
    }
    private int _killCount;

    public int EatableCount
    {
        get { return _eatableCount; }
        private set { _eatableCount = value; }
    }
    private int _eatableCount;

    public int EjectedCount
    {
        get { return _ejectedEatableCount; }
        private set { _ejectedEatableCount = value; }
    }
    private int _ejectedEatableCount;

    #region statistics
    private float gameStartTime;
    #endregion


    public int earnedXP;
    private int lastEarnedXpOfGameover;


    TextAsset xpLimitsAsset;
    string[] xpLimitsArray;
    public List<int> xpLevelLimits;

    public static XpManager instance;

   void Start()
    {
        instance = this;

        Items.coinCountPlayerHas = Items.coinCountPlayerHas;

        #region XpLimits
        xpLimitsAsset = Resources.Load("XPlimits") as TextAsset;
        xpLimitsArray = xpLimitsAsset.text.Split('\n');

        for (int i = 0; i < xpLimitsArray.Length; i++)
        {
            xpLevelLimits.Add(int.Parse(xpLimitsArray[i]));
        }
        #endregion

        PrintXpProgressValues();
    }

    public void ResetValuesForStart()
    {
        this._killCount = 0;
        this._eatableCount = 0;
        this._ejectedEatableCount = 0;

        this.gameStartTime = Time.time;

        earnedXP = 0;
    }

    public void AddKill()
    {
        _killCount++;
    }
    public void AddEatableMass()
    {
        _eatableCount++;
    }
    public void AddEjectedEatableMass()
    {
        _ejectedEatableCount++;
    }


    public void CalculateXPtoAdd(int _score)
    {
        float playTime = Time.time - gameStartTime;

        GameManager.instance.guiManager.statisticsPopUp.SetActive(true);
        GameManager.instance.guiManager.eatenMass.text = (_eatableCount + _ejectedEatableCount).ToString();
        GameManager.instance.guiManager.eatenEnemy.text = KillCount.ToString();
        GameManager.instance.guiManager.survivalTime.text = ((int)playTime).ToString() + " sec.";
        GameManager.instance.guiManager.scoreInMenu.text = _score.ToString();

        // No XP is awarded once level / 5 reaches the number of veteran skins; with 4 skins, gains
        // stop at level 20.
        if (Items.currentXpLevel / 5 >= SkinManager.instance.skinsVeteran.Count)
            return;

        earnedXP += (int)(playTime * 0.6f);
        // Each item eaten adds 0, 0.1, 0.15 or 0.2 XP, more the longer the game lasted.
        earnedXP += (int)(_eatableCount * (playTime < 10 ? 0 : (playTime < 30 ? 0.1f : (playTime < 60 ? 0.15f : 0.2f))));
        earnedXP += (_killCount * 5);

        // The base is always doubled here, and CalculateXPlevel can double it again: 100 s of
        // play, 50 eaten and 3 kills give 60 + 10 + 15 = 85, shown as 170.
        earnedXP *= 2;

        GameManager.instance.guiManager.SetDoubleXpPopUp(true, earnedXP);
    }

    public void CalculateXPlevel(bool isDouble = false)
    {
        GameManager.instance.guiManager.SetDoubleXpPopUp(false, 0);

        if(isDouble)
        {
            earnedXP *= 2;
        }

        Items.currentInterXp += earnedXP;

        // Reaching the limit exactly is not a level-up, since the comparison is strict.
        if(Items.currentInterXp > xpLevelLimits[Items.currentXpLevel])
        {
            int residue = Items.currentInterXp;
            int i = 0;

            // Subtracts successive limits while the XP exceeds the next one: with limits 100, 150,
            // 200, starting at level 0 with 300 XP leaves 50 at level 2. The list must have
            // entries past every level this can reach.
            while (residue > xpLevelLimits[i + Items.currentXpLevel])
            {
                residue -= xpLevelLimits[i + Items.currentXpLevel];
                i++;
            }

            Items.currentInterXp = residue;
            Items.currentXpLevel += i;

            CheckNewExperienceSkins();

            PrintXpProgressValues();
        }
        else
        {
            StartCoroutine(GameManager.instance.guiManager.PlayEarnedXPAnim(earnedXP.ToString()));
        }
    }

    private void CheckNewExperienceSkins()
    {
        // Searches for the bare number level / 5. Example: level 12 gives 2; if it is missing, ids
        // 1 and 2 are added where absent and veteran skin 2 is equipped.
        if (!Items.unlockedExperienceSkins.Contains((Items.currentXpLevel / 5).ToString()))
        {
            for (int i = 1; i < Items.currentXpLevel / 5 + 1; i++)
            {
                if (!Items.unlockedExperienceSkins.Contains("_" + i.ToString() + "_"))
                {
                    Items.unlockedExperienceSkins += (i.ToString() + "_");
                }
            }

            GameManager.instance.guiManager.ShowXpLevelReachedPopUp(Items.currentXpLevel, true);

            SkinManager.instance.ChangeMySkin(Items.currentXpLevel / 5, 1);
        }
        else
        {
            GameManager.instance.guiManager.ShowXpLevelReachedPopUp(Items.currentXpLevel, false);
        }
    }

    public void PrintXpProgressValues()
    {
        GameManager.instance.guiManager.currentInterXpText.text = Items.currentInterXp.ToString();
        GameManager.instance.guiManager.nextXpLevelText.text = xpLevelLimits[Items.currentXpLevel].ToString();
        GameManager.instance.guiManager.currentXpLevelText.text = Items.currentXpLevel.ToString();
        // The cast comes before the division so that 50 of 200 fills 0.25 rather than 0.
        GameManager.instance.guiManager.currentInterXpProgresImage.fillAmount = (float)Items.currentInterXp /
            xpLevelLimits[Items.currentXpLevel];
    }
}
