/*
 * Fits the SaveAreaTransform rectangle to the device safe area once, at Awake. It turns the safe
 * area's pixel rectangle into anchor fractions of the canvas pixel size and zeroes the offsets.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasHelper : MonoBehaviour {
	
	Canvas _canvas;
	public RectTransform SaveAreaTransform;

	Vector2Int[] Screens;
	
	void Awake() {
		// get canvas
		_canvas = GetComponent<Canvas>();

		Rect safeArea = Screen.safeArea;

		var anchorMin = safeArea.position;
		var anchorMax = safeArea.position + safeArea.size;
		// Example: on a 1080×2340 canvas whose safe area starts at y = 80, anchorMin.y becomes 80
		// / 2340 ≈ 0.034.
		anchorMin.x /= _canvas.pixelRect.width;
		anchorMin.y /= _canvas.pixelRect.height;
		anchorMax.x /= _canvas.pixelRect.width;
		anchorMax.y /= _canvas.pixelRect.height;
		
		SaveAreaTransform.anchorMin = anchorMin;
		SaveAreaTransform.anchorMax = anchorMax;
        SaveAreaTransform.offsetMin = Vector2.zero;
        SaveAreaTransform.offsetMax = Vector2.zero;
	}
}
