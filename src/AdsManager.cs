/*
 * Shows Unity Monetization video ads. adTimer counts play time only while the game is started, and
 * CheckAD shows the plain placement once that time reaches 60 seconds, then saves the timer to
 * PlayerPrefs. The rewarded placement's finish callback adds the round's coins to the total only
 * when the video is fully watched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Monetization;

public class AdsManager : MonoBehaviour
{
    public string placementId = "video";
    public string placementRewardedId = "rewardedVideo";
    string gameId = "YOUR_GAME_ID";
    float adTimer;

    bool startTimer()
    {
        if (GameManager.Instance.gameStarted)
        {
            return true;
        }
        return false;
    }
    void Start()
    {
        // Restores time carried over from earlier sessions, defaulting to 0 when nothing was
        // saved.
        adTimer = PlayerPrefs.GetFloat("adTimer", 0f);
        if (Monetization.isSupported)
        {
            // Initialize the Monetization service.
            Monetization.Initialize(gameId, true);
        }
    }
    void Update()
    {
        if(startTimer())
        {
            adTimer += Time.deltaTime;
        }
    }

    public void CheckAD()
    {
        // For example, 61.3 seconds shows an ad and resets the timer to 0, while 45 is just saved.
        if(adTimer >= 60)
        {
            ShowAd();
            adTimer = 0;
        }
        PlayerPrefs.SetFloat("adTimer", adTimer);
    }

    public void ShowAd()
    {
        StartCoroutine(ShowAdWhenReady());
    }
    IEnumerator ShowAdWhenReady()
    {
        // Polls every quarter second until the placement is ready, so ShowAd may be called before
        // initialization completes.
        while (!Monetization.IsReady(placementId))
        {
            yield return new WaitForSeconds(0.25f);
        }
        var ad = Monetization.GetPlacementContent(placementId) as ShowAdPlacementContent;
        if (ad != null)
        {
            ad.Show();
        }
    }

    public void ShowRewardedAd()
    {
        ShowAdCallbacks options = new ShowAdCallbacks();
        options.finishCallback = HandleShowResult;
        // There is no readiness wait here: if no show placement content comes back, nothing shows
        // and no reward follows.
        var ad = Monetization.GetPlacementContent(placementRewardedId) as ShowAdPlacementContent;
        if (ad != null)
        {
            ad.Show(options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            GameManager.Instance.takenCoins += GameManager.Instance.roundCoins;
            GameManager.Instance.coinsText.text = "" + GameManager.Instance.takenCoins;
            GameManager.Instance.SaveCoins();
            GameManager.Instance.coinPickParts.Play();
        }
        else if (result == ShowResult.Skipped)
        {
            Debug.LogWarning("The player skipped the video - DO NOT REWARD!");
        }
        else if (result == ShowResult.Failed)
        {
            Debug.LogError("Video failed to show");
        }
    }
}
