/*
 * On Awake, sets the CanvasScaler to match height (1) when ScreenFitting chose Original scale and
 * width (0) otherwise, then unloads unused assets and forces a garbage collection.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasScalerController : MonoBehaviour
{
    private CanvasScaler _canvasScaler;
    
    private void Awake()
    {
        _canvasScaler = GetComponent<CanvasScaler>();
        _canvasScaler.matchWidthOrHeight = ScreenFitting.CurrentGameScale == CanvasScale.Original ? 1 : 0;
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
