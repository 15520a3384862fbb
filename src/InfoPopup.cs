/*
 * Shows or hides a popup panel with one text line. For the Ads type the text comes from the
 * Zenvetor client by key; for any other type the text is set to null.
 */
using Zenvetor;
using UnityEngine;
using UnityEngine.UI;

public class InfoPopup : MonoBehaviour
{
    public enum InfoType
    {
        Error,
        Ads
    }

    public Text Info;

    public GameObject Popup;


    public void Show(InfoType type)
    {
        Popup.SetActive(true);
        string info = null;

        switch (type)
        {
            case InfoType.Ads:
                info = ZenvetorClient.GetZenvetor().GetText("dd055efd-1a07-4d38-be0c-06542aff1c69");
                break;
        }

        Info.text = info;
    }

    public void Hide()
    {
        Popup.SetActive(false);
    }
}
