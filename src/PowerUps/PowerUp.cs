/*
 * Runtime power-up that combines the fixed settings of a PowerUpData asset with a saved
 * PowerUpSave, and uses a host MonoBehaviour to run its coroutine. Activate calls the onActive
 * callback and starts a countdown. Finish clears the active flag and calls onDeactivate. The Step
 * count lives in the save, and setting it writes the save back into the player profile slot given
 * by index.
 */
using System;
using System.Collections;
using UnityEngine;
 
 namespace PowerUps
 {
     public class PowerUp : IPowerUp
     {
         private readonly MonoBehaviour _manager;
         private readonly int _index;
         private bool _isActive;
         private int _step;
         private readonly PowerUpData _data;
         private PowerUpSave Save;

         private readonly Action _onActive;
         private readonly Action _onDeactivate;
         

         /// <summary>
         /// index is the profile slot Step writes back to. onActive and onDeactivate are invoked
         /// without null checks, so both must be passed.
         /// </summary>
         public PowerUp(int index, PowerUpData data, PowerUpSave save, MonoBehaviour manager, Action onActive = null, Action onDeactivate = null)
         {
             _index = index;
             _data = data;
             _onActive = onActive;
             _onDeactivate = onDeactivate;
             _manager = manager;
             Save = save;
         }
         

         #region IPowerUpProperties
         public PowerUpId Id => _data.ID;
         public string Name => _data.TitleName;
         public string Description => _data.Description;
         public Sprite Icon => _data.Icon;

         /// <summary>
         /// The getter reads from the held Save and also caches the value in _step.
         /// </summary>
         public int Step
         {
             get
             {
                 _step = Save.Step;
                 return Save.Step;
             }
            private set
             {
                 Save.Step = value;
                 // Each Step change stores Save back into the profile's PowerUps slot at _index.
                 Utilities.Profile.PlayerProfile.Player.PowerUps[_index] = Save;
             }
         }

         public int Price => _data.Price;

         #endregion

         public void Add()
         {
             Step++;
         }

         public void Activate()
         {
             // A second Activate while active is ignored, so the callback and the countdown start
             // only once.
             if (_isActive) return;
             
             _isActive = true;
             _onActive();
             
             _manager.StartCoroutine(CountDownToFinish());
         }

         IEnumerator CountDownToFinish()
         {
             var isEndPointGenerated = false;
             var timer = 0f;
             // Counts frame time up to ExpirationTime seconds. The loop stops early once Finish
             // clears _isActive.
             while (timer <= _data.ExpirationTime)
             {
                 // For every id but Magnet, ChunkGenerator.IsTurnOffNext is set once when under
                 // two seconds remain; e.g. with ExpirationTime 10 this happens once timer passes
                 // 8.
                 if (_data.ExpirationTime - timer < 2f && !isEndPointGenerated && _data.ID != PowerUpId.Magnet)
                 {
                     ChunkGenerator.IsTurnOffNext = true;
                     isEndPointGenerated = true;
                 }
                 if(!_isActive) yield break;
                 
                 timer += Time.deltaTime;
                 yield return null;
             }
             // Only the magnet is finished when its time runs out; other ids stay active until
             // Finish is called, as PowerUpManager.Deactivate does.
             if (_data.ID == PowerUpId.Magnet)
             {
                 Finish();
             }
             
             
         }

         /// <summary>
         /// Finish doesn't check _isActive, so each call runs onDeactivate again.
         /// </summary>
         public void Finish()
         {
             _isActive = false;
             _onDeactivate();
         }
     }

     [CreateAssetMenu(fileName = "PowerUpData", menuName = "Assets/PowerUpData", order = 120)]
     public class PowerUpData : ScriptableObject
     {
         public PowerUpId ID;
         public string TitleName;
         public string Description;
         public Sprite Icon;
         /// <summary>
         /// Seconds, compared against the summed Time.deltaTime in CountDownToFinish.
         /// </summary>
         public int ExpirationTime;
         public int Price;
     }
 }
