/*
 * Shows two DecisionTexts side by side and records the player's pick in the static IsFirstGame.
 * Show fills both panels and wires each button to set the flag, show the loading indicator and
 * hide the window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public struct DecisionTexts
    {
        public readonly string Time;
        public readonly string CarsInCollection;
        public readonly string Coins;

        public DecisionTexts(string time, string carsInCollection, string coins)
        {
            Time = time;
            CarsInCollection = carsInCollection;
            Coins = coins;
        }
    }

    public class DecisionPopup : MonoBehaviour
    {
        public GameObject Window, AttentionWindow;
        public DecisionData Data1, Data2;
        public GameObject Loading;
        public Button FirstGame, SecondGame;
        
        /// <summary>
        /// Null until one of Show's buttons is pressed, then true for the first panel and false for
        /// the second; being static, it outlives this component.
        /// </summary>
        public static bool? IsFirstGame;

        public void Show(DecisionTexts first, DecisionTexts second)
        {
            AttentionWindow.SetActive(true);
            Loading.SetActive(false);
            Data1.SetupData(first);
            Data2.SetupData(second);
            FirstGame.onClick.AddListener(() =>
            {
                IsFirstGame = true;
                Loading.SetActive(true);
                Window.SetActive(false);
            });
            SecondGame.onClick.AddListener(() =>
            {
                IsFirstGame = false;
                Loading.SetActive(true);
                Window.SetActive(false);
            });
        }
    }
}
