/*
 * Scene component that links three power-ups, Hulk, Magnet and Airplane, to their scene elements,
 * and lets callers activate or deactivate each one by id. Init finds each element and builds a
 * PowerUp with its data asset, a profile save slot and two callbacks: one starts the element, the
 * other plays the off sound, closes the indication and stops the element. Activate starts the
 * power-up, shows the indication for its expiration time and plays the on sound. Deactivate closes
 * the indication, plays the off sound and finishes the power-up. The IsActive queries read the
 * elements, not the PowerUp objects.
 */
using UnityEngine;
 
 namespace PowerUps
 {
     public class PowerUpManager : MonoBehaviour
     {
         

         #region Variables

         private IPowerUp _hulkMode;
         private IPowerUp _magnet;
         private IPowerUp _airplaneMode;

         public PowerUpData HulkData;
         public PowerUpData MagnetData;
         public PowerUpData AirplaneData;

         public IndicationUI Indication;
         
         private IPowerUpElement Hulk;
         private IPowerUpElement Magnet;
         private IPowerUpElement AirPlane;

         #endregion

         private void Awake()
         {
             // Init runs in Awake, before any Start, so other scripts can call Activate from their
             // own Start.
             Init();
         }

         private void Update()
         {
             // The Space key activates Airplane directly, without checking IsSomethingActive.
             if (Input.GetKeyDown(KeyCode.Space))
             {
                 Activate(PowerUpId.Airplane);
             }
         }

         public bool IsSomethingActive()
         {
             return Hulk.IsActive 
                             || Magnet.IsActive 
                             || AirPlane.IsActive;
         }

         public bool IsHulkActive => Hulk.IsActive;
         public bool IsMagnetActive => Magnet.IsActive;
         public bool IsAirplaneActive => AirPlane.IsActive;


         /// <summary>
         /// None and any id other than the three listed do nothing.
         /// </summary>
         public void Activate(PowerUpId id, bool immediately = false)
         {
             switch (id)
             {
                 case PowerUpId.None:
                     break;
                 case PowerUpId.Hulk:
                    _hulkMode.Activate();
                    Indication.Show(HulkData.ExpirationTime);
                    AudioController.Instance.PowerUpOn();
                    break;
                 case PowerUpId.Magnet:
                     _magnet.Activate();
                     Indication.Show(MagnetData.ExpirationTime);
                     AudioController.Instance.PowerUpOn();
                     break;
                 case PowerUpId.Airplane:
                     _airplaneMode.Activate();
                     Indication.Show(AirplaneData.ExpirationTime);
                     AudioController.Instance.PowerUpOn();
                     break;
                 default:
                     break;
             }

         }

         public void Deactivate(PowerUpId id)
         {
             // These two calls run for any id, including None; Finish then calls onDeactivate,
             // which closes the indication and plays the off sound again.
             Indication.Close();
             AudioController.Instance.PowerUpOff();
             switch (id)
             {
                 case PowerUpId.None:
                     break;
                 case PowerUpId.Hulk:
                     _hulkMode.Finish();
                     break;
                 case PowerUpId.Magnet:
                     _magnet.Finish();
                     break;
                 case PowerUpId.Airplane:
                     _airplaneMode.Finish();
                     break;
                 
             }
             
         }

         private void Init()
         {
             Hulk = FindObjectOfType<HulkPowerUp>();
             Magnet = FindObjectOfType<MagnetPowerUp>();
             AirPlane = FindObjectOfType<AirplanePowerUp>();
             
             
             // The index both picks the save slot read here and marks where Step writes back: Hulk
             // uses 0, Magnet 1 and Airplane 2, so the profile must hold at least three saves.
             _hulkMode = new PowerUp(0,HulkData, Utilities.Profile.PlayerProfile.Player.PowerUps[0],this, Hulk.Activate, ()=>
             {
                 // These calls repeat what Deactivate does, so a power-up that ends by its own
                 // timer also plays the off sound and closes the indication.
                 AudioController.Instance.PowerUpOff();
                 Indication.Close();
                 Hulk.Deactivate();

             });
             
             _magnet = new PowerUp(1,MagnetData, Utilities.Profile.PlayerProfile.Player.PowerUps[1],this, Magnet.Activate,()=>
             {
                 AudioController.Instance.PowerUpOff();
                 Indication.Close();
                 Magnet.Deactivate();
                 
             });
             
             _airplaneMode = new PowerUp(2,AirplaneData, Utilities.Profile.PlayerProfile.Player.PowerUps[2],this, AirPlane.Activate,()=>
             {
                 AudioController.Instance.PowerUpOff();
                 Indication.Close();
                 AirPlane.Deactivate();
             });
             
         }
     }
 }
