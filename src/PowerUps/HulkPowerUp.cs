/*
 * Power-up element that grows the player to five times its size and widens the view while active,
 * then shrinks everything back. Activate centers the player and runs Resize from 1 to 5, and
 * Deactivate runs it from 5 to 1. Resize animates the player's scale and height, the camera's
 * height and field of view, the Background and the clouds together for about a quarter second,
 * then sets exact end values. IsActive turns on in Activate and turns off only when the shrink
 * finishes.
 */
using System.Collections;
using UnityEngine;
 
 namespace PowerUps
 {
     public class HulkPowerUp : MonoBehaviour, IPowerUpElement
     {
         #region Variables

         [HideInInspector] public Camera Cam;

         [HideInInspector] public Transform Background;
         
         private CloudsController _clouds;
         private bool _isActive;
         private PlayerController _controller;

         #endregion

         public bool IsActive => _isActive;

         // Use this for initialization
         private void Awake () {
             Cam = Camera.main;
             // Awake needs an object tagged Background, a main camera and a CloudsController in
             // the scene, because Resize uses all three.
             Background = GameObject.FindGameObjectWithTag("Background").transform;
             _controller = GetComponent<PlayerController>();
             _clouds = FindObjectOfType<CloudsController>();
         }

         public void Activate()
         {
             _isActive = true;
             _controller.MoveToCenter();
             StartCoroutine(Resize(1, 5));
             
         }

         private IEnumerator Resize(int startScale, int targetScale)
         {
             // timer runs from 0 toward 1 and grows by four times the frame time, so the animation
             // lasts about 0.25 s; e.g. at 60 fps it rises about 0.067 per frame, roughly 15
             // frames.
             var timer =0f;
             
             while (timer < 1)
             {
                 var scale = Mathf.Lerp(startScale, targetScale, timer);

                 // Background and cloud direction comes from the arguments: shrinking lerps from
                 // the large values back to the small ones.
                 if (startScale > targetScale)
                 {
                     var backgroundScale = Vector2.Lerp(new Vector2(9, 6.75f), new Vector2(5, 3.75f), timer);
             
                     Background.localScale = new Vector3(backgroundScale.x, backgroundScale.y, 1);
                     Background.transform.localPosition = Vector3.Lerp(new Vector3(0, 13f, 0), new Vector3(0, 4.5f, 0), timer);

                     _clouds.Clouds.localScale = Vector3.Lerp(new Vector3(1.8f, 1.8f, 1f), Vector3.one, timer);
                 }
                 else
                 {
                     var backgroundScale = Vector2.Lerp(new Vector2(5, 3.75f), new Vector2(9, 6.75f), timer);
                     Background.localScale = new Vector3(backgroundScale.x, backgroundScale.y, 1);
                     Background.transform.localPosition = Vector3.Lerp(new Vector3(0, 4.5f, 0), new Vector3(0, 13f, 0), timer);

                     _clouds.Clouds.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.8f, 1.8f, 1f), timer);
                 }

                 // These three lerps branch on targetScale == 5, so any target other than 5 gets
                 // the shrinking values for camera height, field of view and player height.
                 var cam_posY = targetScale == 5 ? Mathf.Lerp(-9.1f, -7.5f, timer) : Mathf.Lerp(-7.5f, -9.1f, timer);
                 var fov = targetScale == 5 ? Mathf.Lerp(60, 95,timer) : Mathf.Lerp(95, 60, timer);

                 var pos_y = targetScale == 5 ? Mathf.Lerp(0.25f, 2, timer) : Mathf.Lerp(2, 0.25f, timer);
                 

                 // Only y changes for the camera and the player; x and z are read back and kept
                 // each frame.
                 Cam.transform.localPosition = new Vector3(Cam.transform.localPosition.x, cam_posY,
                     Cam.transform.localPosition.z);
                 
                 transform.localPosition = new Vector3(transform.localPosition.x, pos_y,
                     transform.localPosition.z);
                 
                 transform.localScale = new Vector3(scale, scale, scale);
                 Cam.fieldOfView = fov;

                 
                 
                 timer += Time.deltaTime * 4;
                 yield return null;
             }
            
            // The loop ends once timer reaches 1, and the last frame used a timer below 1, so
            // these lines set the exact end values.
            transform.localScale = new Vector3(targetScale, targetScale, targetScale);
            if (targetScale == 5)
            {
                Background.localScale = new Vector3(9, 6.75f, 1);
                Background.transform.localPosition = new Vector3(0, 13f, 0);
                _clouds.Clouds.localScale = new Vector3(1.8f, 1.8f, 1f);
                transform.localPosition = new Vector3(transform.localPosition.x, 2,
                    transform.localPosition.z);
                Cam.fieldOfView = 95f;
                Cam.transform.localPosition = new Vector3(Cam.transform.localPosition.x, -7.5f,
                    Cam.transform.localPosition.z);
                
            }
            else
            {
                Background.localScale = new Vector3(5, 3.75f, 1);
                Background.transform.localPosition = new Vector3(0, 4.5f, 0);
                _clouds.Clouds.localScale = Vector3.one;
                transform.localPosition = new Vector3(transform.localPosition.x, 0.25f,
                    transform.localPosition.z);
                Cam.fieldOfView = 60f;
                Cam.transform.localPosition = new Vector3(Cam.transform.localPosition.x, -9.1f,
                                 Cam.transform.localPosition.z);

                // The flag clears only after the shrink, so IsActive stays true during the 5-to-1
                // animation.
                _isActive = false;

            }
         }

        

         public void Deactivate()
         {
             // The shrink runs from 5 to 1 whatever the player's current scale is.
             StartCoroutine(Resize(5, 1));
             
         }
     }
     
     
 }
