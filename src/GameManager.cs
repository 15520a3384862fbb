/*
 * Scene helper. Start sets a 60 fps target, loads menu or game music by scene name and, once per
 * process, may show an interstitial ad. The other methods load Game with a one-second hold, load
 * Menu, or reload the current scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using BraroRix.Ads;
using System;

public class GameManager : MonoBehaviour
{
    public static bool OfflineMode = false;
    /// <summary>
    /// Static, so it survives scene loads, and the ad check runs only on the first Start after
    /// launch.
    /// </summary>
    static bool _firstLaunch = true;

    void Start()
    {
        Application.targetFrameRate = 60;

        if (SceneManager.GetActiveScene().name != "Game")
        {
            AudioController.Instance.LoadMenuMusic();
        }
        else
        {
            AudioController.Instance.LoadGameMusic();
        }

        AudioController.Instance.EnableMusic();

        if (_firstLaunch)
        {
            // A missing key parses a fallback date string instead, and the HasKey check below
            // shows the ad in that case anyway.
            DateTime adsAvailDate = DateTime.Parse(PlayerPrefs.GetString("AvaliableAds", new DateTime(2000,1,1).ToShortDateString()));
            if (PlayerPrefs.HasKey("AvaliableAds") == false || adsAvailDate < DateTime.Now)
                AdsManager.Instance.ShowInterstitialAd();
            _firstLaunch = false;
        }
    }

    public void LoadGame()
    {
        AsyncOperation operation = SceneManager.LoadSceneAsync("Game");
        StartCoroutine(WaitForLoading(operation));
    }

    private IEnumerator WaitForLoading(AsyncOperation operation)
    {
        // While activation is held back the scene loads but does not switch; setting it true after
        // the wait gives at least one second before the switch.
        operation.allowSceneActivation = false;
        yield return new WaitForSeconds(1f);
        operation.allowSceneActivation = true;
    }

    public void LoadMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    public void Restart()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        
    }
}
