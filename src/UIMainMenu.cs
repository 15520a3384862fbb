using UnityEngine;
using UnityEngine.UI;
using Utilities.Profile;

public class UIMainMenu : MonoBehaviour
{
    public Text Coins;
    public Text Score;

    public Image Car;

    public Sprite[] Cars;
    
    void Awake ()
    {
        UpdateData();
    }

    private const float WIDTH = 700f;
    private void Fit()
    {
        // Sprites wider than 700 px are scaled down to that width with the aspect kept. A 1400×600
        // sprite becomes 700×300; narrower ones keep their own size.
        if (Car.sprite.texture.width > WIDTH)
        {
            float rate = WIDTH / Car.sprite.texture.width;
            Car.rectTransform.sizeDelta = new Vector2(Car.sprite.texture.width * rate, Car.sprite.texture.height * rate);
        }
        else
        {
            Car.rectTransform.sizeDelta = new Vector2(Car.sprite.texture.width, Car.sprite.texture.height);
        }
    }
    
    public void UpdateData()
    {
        Coins.text = PlayerProfile.Player.Coins.ToString();
        Score.text = PlayerProfile.Player.HighScore.ToString();
        Car.sprite = Cars[PlayerProfile.GetSelectedCarIndex()];
        Fit();
    }
}
