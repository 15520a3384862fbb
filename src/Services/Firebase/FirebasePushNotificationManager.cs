/*
 * Static wrapper around Firebase Cloud Messaging that keeps the registration token and passes
 * token and message events on to its own listeners. Init hooks the Firebase events and subscribes
 * to a locale topic once, using a Subscribed key in PlayerPrefs. An arriving token is saved to
 * PlayerPrefs and raised as OnTokenReceivedEvent, and a message with data raises
 * OnMessageReceivedEvent.
 */
using Firebase.Messaging;
using UnityEngine;
 
 namespace Services.Firebase
 {
     public static class FirebasePushNotificationManager
     {
         #region Variables

         public delegate void TokenAction();

         public static event TokenAction OnTokenReceivedEvent;
         public static event TokenAction OnMessageReceivedEvent;

         public static bool IsInitialized;

         public static string Token;

         #endregion

         #region Methods

         public static void Init()
         {
             // Each call adds the handlers again, so calling Init twice makes each handler run
             // twice per event.
             FirebaseMessaging.TokenReceived += OnTokenReceived;
             FirebaseMessaging.MessageReceived += OnMessageReceived;
             
             // Only the key's presence is checked, so the 0 that UnSubscribeFromTopic writes still
             // skips this; only a direct SubscribeToTopic call subscribes again.
             if (!PlayerPrefs.HasKey("Subscribed"))
             {
                 SubscribeToTopic();
             
                 PlayerPrefs.SetInt("Subscribed", 1);
             }

             IsInitialized = true;
         }

         public static void SubscribeToTopic()
         {
             var locale = Locale.GetLocale();
             Debug.Log("LOCALE: " + locale);
             // The topic is the locale string, e.g. en_us for a US device set to English; the
             // returned task is not awaited.
             FirebaseMessaging.SubscribeAsync("/topics/" + locale);
         }

         public static void UnSubscribeFromTopic()
         {
             FirebaseMessaging.UnsubscribeAsync("/topics/" + Locale.GetLocale());
             PlayerPrefs.SetInt("Subscribed", 0);
         }

         public static void FetchToken()
         {
             // Automatic token registration is turned on only when no token has been saved before.
             if (!PlayerPrefs.HasKey("NotificationToken"))
             {
                 FirebaseMessaging.TokenRegistrationOnInitEnabled = true;
             }
         }

         private static void OnMessageReceived(object sender, MessageReceivedEventArgs messageReceivedEventArgs)
         {
             // A message without a data payload raises no event.
             if (messageReceivedEventArgs.Message.Data != null)
             {
                 Debug.Log("Opened by notification");
                 OnMessageReceivedEvent?.Invoke();
             }
         }

         private static void OnTokenReceived(object sender, TokenReceivedEventArgs tokenReceivedEventArgs)
         {
             Debug.Log("Received Registration Token: " + tokenReceivedEventArgs.Token);
             Token = tokenReceivedEventArgs.Token;
             PlayerPrefs.SetString("NotificationToken", Token);
             PlayerPrefs.Save();
             OnTokenReceivedEvent?.Invoke();
         }

         #endregion
     }
 }
