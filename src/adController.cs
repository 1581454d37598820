/*
 * Wraps the Heyzap ad SDK. Interstitials are allowed only after a cooldown that a timer clears,
 * and rewarded videos run a one-shot callback stored just before they are shown. The display
 * listener keeps the GUI video button in step with each result, and the ShowIncentivizedAdFor
 * methods choose the reward.
 */
using UnityEngine;
using Heyzap;
using System;

public class adController : MonoBehaviour
{
    [HideInInspector]
    public static adController current;
    Action adSuccess;

    int gameStartCounter;

    int startGameDelayTime = 50;
    int ad2adDelayTime = 90;
    int afterIncentivizedDelay = 90;
    int afterIncentivizedDelayForIncentivized = 90;

    [HideInInspector]
    public bool timeCheck;
    [HideInInspector]
    public bool timeCheckForIncentivized = true;
    [HideInInspector]
    public bool showAds = true;

    void Awake()
    {
        current = this;
    }

    // Use this for initialization
    void Start()
    {

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        // No interstitial can show until 50 seconds after start.
        timeCheckStart(startGameDelayTime);

        // Every result, complete or not, turns the video button back on; only a complete view
        // grants the reward, and then the button stays on only if another video is loaded.
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag) {
            if (adState.Equals("incentivized_result_complete"))
            {
                GameManager.instance.guiManager.SetVideoButton(true);
                onIncentivizedAdSuccess();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                GameManager.instance.guiManager.SetVideoButton(true);
            }
            
            if (adState.Equals("available"))
            {
                GameManager.instance.guiManager.SetVideoButton(true);
            }
           
        };
        timeCheckForIncentivized = true;
        HZIncentivizedAd.SetDisplayListener(listener);

        fetchIncentivizedAd();
    }

    public void onGameStart()
    {
        

    }

    public void timeCheckStart(int delayTime)
    {
        timeCheck = false;
        // Cancelling first leaves only the newest delay pending, so calling again restarts the
        // cooldown instead of adding a second timer.
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }

    public void timeCheckStartForIncentivized(int delayTime)
    {
        // Sets the flag at once; delayTime is not used.
        timeCheckForIncentivized = true;
    }

    void timeCheckActivate()
    {
        timeCheck = true;
    }
    void timeCheckActivateForIncentivized()
    {
        timeCheckForIncentivized = true;
    }

    public void showAd()
    {
        // An interstitial needs the cooldown passed and Items.IsNoAds false; each one shown
        // restarts a 90-second cooldown.
        if (timeCheck && !Items.IsNoAds)
        {
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }

    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void showIncentivizedAd()
    {
        // When no video is loaded, nothing is shown and the stored callback stays until it is
        // replaced or run.
        if (HZIncentivizedAd.IsAvailable())
        {
            GameManager.instance.guiManager.SetVideoButton(false);
            HZIncentivizedAd.Show();
        }
    }

    public void onIncentivizedAdSuccess()
    {
        // A completed video also restarts the 90-second interstitial cooldown.
        timeCheckStart(afterIncentivizedDelay);
        if (adSuccess != null)
        {
            adSuccess();
            // Cleared after running, so the reward is given once per view.
            adSuccess = null;
        }

        if(isIncentivizedAvailable())
        {
            GameManager.instance.guiManager.SetVideoButton(true);
        }
        else
        {
            GameManager.instance.guiManager.SetVideoButton(false);
        }
    }

    public void ShowIncentivizedAdForStartBigger()
    {
        // Each of these methods sets the reward, replacing any earlier one, then shows the video.
        adSuccess = () => {
            GameManager.instance.StartGame(true);
        };

        showIncentivizedAd();
    }

    public void ShowIncentivizedAdForDoubleXP()
    {
        adSuccess = () => {
            // Passing true doubles the already doubled XP again.
            XpManager.instance.CalculateXPlevel(true);
        };
        
        showIncentivizedAd();
    }

    public void ShowIncentivizedAdForFreeCoin()
    {
        adSuccess = () => {
            StartCoroutine(GameManager.instance.guiManager.GiveFreeVideoCoin());
        };

        showIncentivizedAd();
    }

    public void TestHeyzap()
    {
        Debug.Log("test heyzap");
        HeyzapAds.ShowMediationTestSuite();
    }
}
