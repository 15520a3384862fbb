/*
 * Fills one comparison panel's labels from a DecisionTexts value, except the total, which is read
 * from Services.GameSettings.CarAmount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DecisionData : MonoBehaviour
    {
        public Text Time;
        public Text CarsTotal;
        public Text CarsInCollection;
        public Text Coins;

        public void SetupData(DecisionTexts texts)
        {
            // Slashes in the time string are shown as dots.
            Time.text = texts.Time.Replace("/", ".");
            CarsTotal.text = Services.GameSettings.CarAmount.ToString();
            CarsInCollection.text = texts.CarsInCollection;
            Coins.text = texts.Coins;
        }
    }
}
