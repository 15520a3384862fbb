/*
 * Fills the Text component on the same object with the localized string for Key from the Zenvetor
 * client, in that client's font.
 */
using System.Globalization;
using Zenvetor;
using UnityEngine;
using UnityEngine.UI;

namespace Services
{
    public class LocalizationItem : MonoBehaviour
    {
        public string Key;
        public bool UseUpperCase;
        public bool FirstUpperCase = true;

        private void Awake()
        {
            var text = GetComponent<Text>();
            text.font = ZenvetorClient.GetZenvetor().GetFont();
            // For these language codes the text may shrink to fit, down to seven points below the
            // set size. For example, a size of 30 gives a range of 23 to 30.
            if (ZenvetorClient.SelectedLanguage == "ko" ||
                ZenvetorClient.SelectedLanguage == "ja" ||
                ZenvetorClient.SelectedLanguage == "zh-tw" ||
                ZenvetorClient.SelectedLanguage == "zh-cn" ||
                ZenvetorClient.SelectedLanguage == "th")
            {
                text.resizeTextForBestFit = true;
                text.resizeTextMaxSize = text.fontSize;
                text.resizeTextMinSize = text.fontSize - 7;
            }
            // UseUpperCase wins over FirstUpperCase. FirstUpperCase raises only the first
            // character and leaves the rest as returned.
            if (UseUpperCase)
            {
                var currentText = ZenvetorClient.GetZenvetor().GetText(Key);
                text.text = currentText.ToUpper(CultureInfo.CurrentCulture);
                return;
            }
            if (FirstUpperCase)
            {
                var currentText = ZenvetorClient.GetZenvetor().GetText(Key);
                text.text = char.ToUpper(currentText[0]) + currentText.Substring(1);
                return;
            }
            text.text = ZenvetorClient.GetZenvetor().GetText(Key);
        }
    }
}
