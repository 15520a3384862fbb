/*
 * Drives a link button. On enable it sends one "More Games" screen-visit event and hides itself
 * when AndroidLink is empty; on use it opens AndroidLink.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class LinkGame : MonoBehaviour
{
    public string AndroidLink;
    public string iOSLink;
    
    private static bool _isAnalyticsUsed;

    private void OnEnable()
    {
        if (!_isAnalyticsUsed)
        {
            AnalyticsEvent.ScreenVisit("More Games", new Dictionary<string, object>
            {
                {"Platform", "Android"}
            });
            _isAnalyticsUsed = true;
        }
        
        if (String.IsNullOrEmpty(AndroidLink))
            this.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Resetting the static flag lets the next enable send the event again; every LinkGame
        // instance shares this flag.
        _isAnalyticsUsed = false;
    }

    public void UseLink()
    {
        Application.OpenURL(AndroidLink);
    }
}
