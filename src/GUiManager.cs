/*
 * Drives the game's screen-space UI. It swaps between the main menu and in-game panels, shows
 * timed kill notices, and plays the reward sequences for earned XP, free video coins and reaching
 * a new XP level. Other scripts reach it through the static instance set in Start, so a call made
 * before Start has run finds it null. The reward coroutines wait on fixed delays, so the coin
 * balance in Items rises only after the matching particle effect has begun. The level-up popup
 * keeps its close button hidden until that credit has been made.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GUiManager : MonoBehaviour
{
    public GameObject mainMenuPanel;
    public GameObject InGameMenuPanel;
    public Text scoreInGameTxt;
    public Text higheScoreEndGameTxt;
    public GameObject throwBallTxt;
    public GameObject holdBolTxt;
    public GameObject videoBtn;
    public GameObject statisticsPopUp;
    public Text eatenMass;
    public Text eatenEnemy;
    public Text survivalTime;
    public Text scoreInMenu;


    //double xp variables
    public GameObject doubleXpPopup;
    public Text earnedXPTxtOnDoublePopup;
    public Text yesDoubleXpTxt;
    public Text noDoubleXpTxt;

    public GameObject earnedXpAnimGo;
    public Text earnedXpAnimText;
    public Text currentInterXpText;
    public Text nextXpLevelText;
    public Text currentXpLevelText;
    public Image currentInterXpProgresImage;


    //notifications
    public Text killNotif;
    public GameObject killNotifBg;


    public GameObject coinBuyPanel;
    public Image selectedSkinImageOnMenu;
    public Text coinCountTxt;
    public GameObject coinInterface;
    /// <summary>
    /// Assigned in Start rather than Awake, so it is only valid once Start has run; a second
    /// GUiManager would overwrite it.
    /// </summary>
    public static GUiManager instance;
    // level up part
    public GameObject reachedLevelPart;
    public GameObject earnedSkinPart;
    public GameObject nextSkinGos;
    public GameObject closeBtnLevelReached;
    public GameObject popUpxpLevelReached;
    public Text reachedXpLevelText;
    public Text rewordForNewXpLevelText;
    public Text nextXPSkinText;
    public System.Collections.Generic.List<Image> newSkinProgresImages;
    public Image nextXpSkinImage;
    public Image earnedXpSkinImage;
    public ParticleSystem coinParticleNewXpLevel;
    public ParticleSystem coinParticleOnFreeGold;

    void Start()
    {
        instance = this;
        
        // Shows the stored best score on the end-game panel at launch; GameManager rewrites this
        // same text when a run beats it.
        higheScoreEndGameTxt.text = Items.bestScore.ToString();
        mainMenuPanel.SetActive(true);
        InGameMenuPanel.SetActive(false);
    }
    /// <summary>
    /// Called from GameManager.StartGame; hides the coin interface during play, and SetEndGameUI
    /// puts all three panels back into their menu state.
    /// </summary>
    public void SetStartGameUI()
    {
        mainMenuPanel.SetActive(false);
        InGameMenuPanel.SetActive(true);
        coinInterface.SetActive(false);
    }
    public void SetEndGameUI()
    {
        mainMenuPanel.SetActive(true);
        InGameMenuPanel.SetActive(false);
        coinInterface.SetActive(true);
    }
    public void SetVideoButton(bool open)
    {
        videoBtn.SetActive(open);
    }
    public void OpenFace()
    {
        Application.OpenURL("https://social.example/game-page/");
    }


    //messages
    public void KillNotification(string name ,bool killed)
    {
        // When killed is true the local player is the victim and name is the other party;
        // otherwise name is the one the local player removed.
        if (killed) {
            killNotif.text = "You deleted by \n" + name;
        }
        else
        {
            killNotif.text = "You deleted \n" + name;
        }
        killNotifBg.SetActive(true);
        // Stopping the running timer first gives a second notice within two seconds its own full
        // two seconds, instead of letting the older coroutine clear it early. The string form of
        // StopCoroutine only matches coroutines started by name, which is why both calls use the
        // name.
        StopCoroutine("ClearNotification");
        StartCoroutine("ClearNotification");
    }
    private IEnumerator ClearNotification()
    {
        yield return new WaitForSeconds(2.0f);
        killNotif.text = string.Empty;
        killNotifBg.SetActive(false);
    }

    /// <summary>
    /// The texts are rewritten even when closing, so a close with the default leaves the hidden
    /// popup reading +0. The yes label doubles the amount: earnedXP 35 gives "+35 XP", "+70" and
    /// "+35".
    /// </summary>
    public void SetDoubleXpPopUp(bool open, int earnedXP=0)
    {
        doubleXpPopup.SetActive(open);
        earnedXPTxtOnDoublePopup.text= "+" + earnedXP.ToString()+" XP";
        yesDoubleXpTxt.text = "+" + (earnedXP*2).ToString();
        noDoubleXpTxt.text = "+" + earnedXP.ToString();
    }
    // Double XP Methods
    public IEnumerator PlayEarnedXPAnim(string earnedXP)
    {
        // Resets scale and position so each run starts from a collapsed label at its parent's
        // origin, even if an earlier run was cut off mid-tween.
        earnedXpAnimGo.transform.localScale = Vector3.zero;
        earnedXpAnimGo.transform.localPosition = Vector3.zero;
        earnedXpAnimText.text = "+ " + earnedXP + " XP";
        earnedXpAnimGo.SetActive(true);
        iTween.ScaleTo(earnedXpAnimGo, Vector3.one, 0.4f);
        yield return new WaitForSeconds(1);
        // After one second at full size, the label flies toward a point one unit below the parent
        // of the next-level text while shrinking to 0.6.
        iTween.MoveTo(earnedXpAnimGo, nextXpLevelText.transform.parent.position + new Vector3(0,-1f,0), 1f);
        iTween.ScaleTo(earnedXpAnimGo, new Vector3(0.6f, 0.6f, 0.6f),1f);
        yield return new WaitForSeconds(1.2f);
        // Runs 1.2 s after the move starts, once the one-second tween has finished, so the XP bar
        // refreshes as the label lands.
        XpManager.instance.PrintXpProgressValues();
        yield return new WaitForSeconds(1.5f);
        earnedXpAnimGo.SetActive(false);
    }

    //skin 
    public void SetSkinButtonUI(Skin newSelectedSkin)
    {
        selectedSkinImageOnMenu.sprite = newSelectedSkin.car;
    }

    //video coin
    public IEnumerator GiveFreeVideoCoin()
    {
        yield return new WaitForSeconds(0.1f);
        coinParticleOnFreeGold.Play();
        yield return new WaitForSeconds(0.7f);
        // Adds a fixed 25 coins about 0.8 s after the call, once the particle effect is playing;
        // like the other IEnumerator methods here, it only runs when started as a coroutine.
        Items.coinCountPlayerHas += 25;
    }



    //level methods
    public void ShowXpLevelReachedPopUp(int reachedXpLevel, bool withNewSkin)
    {
        // Exactly one of the two sections is shown: the plain level-up part or the new-skin part.
        reachedLevelPart.SetActive(!withNewSkin);
        earnedSkinPart.SetActive(withNewSkin);
        reachedXpLevelText.text = reachedXpLevel.ToString();
        // The coin reward rises by 10 for every 2.5 levels through integer division: level 7 gives
        // 28/10 = 2, times 10 is 20, plus 50 is 70; level 25 gives 100/10*10 + 50 = 150.
        int earnedXp = (50 + (reachedXpLevel*4/10)*10);
        rewordForNewXpLevelText.text = earnedXp.ToString();
        // The next skin milestone is the next multiple of five above the level: level 7 gives
        // (1+1)*5 = 10, and level 10 gives 15, not 10.
        nextXPSkinText.text = (((reachedXpLevel/5)+1) *5).ToString();
        // Lights one of five progress images per level past the last multiple of five, so level 7
        // lights two yellow and leaves three white. The list needs at least five images.
        int progres = reachedXpLevel % 5;
        for (int i=0;i< 5; i++)
        {
            if (i < progres)
            {
                newSkinProgresImages[i].color = Color.yellow;
            }
            else
            {
                newSkinProgresImages[i].color = Color.white;

            }
        }
        if(Items.currentXpLevel / 5 < SkinManager.instance.skinsVeteran.Count)
        {
            nextXpSkinImage.sprite = SkinManager.instance.skinsVeteran[reachedXpLevel/5].car;
        }
        if(withNewSkin)
        {
            // Expects withNewSkin to be true only at level five or above, so the index (level/5)-1
            // is not negative; level 10 selects index 1.
            earnedXpSkinImage.sprite = SkinManager.instance.skinsVeteran[(reachedXpLevel / 5)-1].car;
        }
        // From level 100 on, the next-skin section is hidden entirely.
        if(reachedXpLevel >= 100)
        {
            nextSkinGos.SetActive(false);
        }
        // The close button stays hidden until PlayCoinParticleOnReachedLevel credits the coins, so
        // it cannot close the popup before the reward lands.
        closeBtnLevelReached.SetActive(false);
        popUpxpLevelReached.SetActive(true);
        StartCoroutine(PlayCoinParticleOnReachedLevel(earnedXp));
    }

    /// <summary>
    /// Credits the same amount shown in the reward text, 1.5 s after the popup opens.
    /// </summary>
    private IEnumerator PlayCoinParticleOnReachedLevel(int rewardCoin)
    {
        yield return new WaitForSeconds(1f);
        coinParticleNewXpLevel.Play();
        yield return new WaitForSeconds(0.5f);
        Items.coinCountPlayerHas += rewardCoin;
        closeBtnLevelReached.SetActive(true);
    }
}
