/*
 * Highlights one main-menu tab button at a time. Show casts an int to ButtonType, turns that
 * button white, dims the other buttons with HidedColor, and records the open tab on the stack.
 * Showing the open tab again closes it, and showing a different tab first closes the current one.
 * Hide resets every button to white and does nothing when no tab is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public Image ShopButton;
    public Image SkinsButton;
    public Image LeaderButton;
    public Image SettingsButton;
    public Image OtherButton;
    public Color HidedColor;
    
    private Stack<ButtonType> _stack;

    private void OnEnable()
    {
        AnalyticsEvent.ScreenVisit(ScreenName.MainMenu);
    }

    private void Awake()
    {
        // Show always empties the stack before pushing, so it never holds more than one entry.
        _stack = new Stack<ButtonType>(1);
    }

    public void Show(int type)
    {
        // Any int is accepted. A value outside the five cases still goes on the stack but leaves
        // the button colours as they were.
        var buttonType = (ButtonType) type;
        
        if (_stack.Count == 1)
        {
            // Example: with Shop open, pressing Shop again hides it and returns with all buttons
            // white. With Shop open, pressing Skins hides Shop and then pushes and highlights
            // Skins.
            if (_stack.Peek() == buttonType)
            {
                Hide();
                return;
            }
            
            Hide();
        }
        
        _stack.Push(buttonType);

        switch (buttonType)
        {
            case ButtonType.Shop:
                ShopButton.color = Color.white;
                SkinsButton.color = HidedColor;
                LeaderButton.color = HidedColor;
                SettingsButton.color = HidedColor;
                OtherButton.color = HidedColor;
                break;
            case ButtonType.Settings:
                ShopButton.color = HidedColor;
                SkinsButton.color = HidedColor;
                LeaderButton.color = HidedColor;
                SettingsButton.color = Color.white;
                OtherButton.color = HidedColor;
                break;
            case ButtonType.Skins:
                ShopButton.color = HidedColor;
                SkinsButton.color = Color.white;
                LeaderButton.color = HidedColor;
                SettingsButton.color = HidedColor;
                OtherButton.color = HidedColor;
                break;
            case ButtonType.Leaderboard:
                ShopButton.color = HidedColor;
                SkinsButton.color = HidedColor;
                LeaderButton.color = Color.white;
                SettingsButton.color = HidedColor;
                OtherButton.color = HidedColor;
                break;
            case ButtonType.OtherGames:
                ShopButton.color = HidedColor;
                SkinsButton.color = HidedColor;
                LeaderButton.color = HidedColor;
                SettingsButton.color = HidedColor;
                OtherButton.color = Color.white;
                break;
        }
    }

    public void Hide()
    {
        if (_stack.Count == 0) return;
        
        _stack.Clear();
        ShopButton.color = Color.white;
        SkinsButton.color = Color.white;
        LeaderButton.color = Color.white;
        SettingsButton.color = Color.white;
        OtherButton.color = Color.white;
    }
}
