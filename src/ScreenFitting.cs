/*
 * Picks the canvas scale from the main camera's width-to-height ratio. For example, 1080×1920
 * (0.5625) gives Original and 1080×2340 (≈0.46) gives Extended.
 */
using UnityEngine;

public static class ScreenFitting
{
    public static CanvasScale CurrentGameScale;
    
    public static void CalculateCanvasScale()
    {
        if(Camera.main.aspect >= 0.56f)
        {
            CurrentGameScale = CanvasScale.Original;
        }
        else
        {
            CurrentGameScale = CanvasScale.Extended;
        }
    }
}
