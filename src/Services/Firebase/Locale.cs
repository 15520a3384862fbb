/*
 * Returns the language selected in ZenvetorClient, and turns en into en_us when the Android
 * default locale's country is US.
 */
using Zenvetor;
using UnityEngine;
 
 namespace Services.Firebase
 {
     public static class Locale
     {
         
         #region Methods

         public static string GetLocale()
         {
             var locale = ZenvetorClient.SelectedLanguage;
                
             if (locale == "en")
             {
                 // AndroidJavaClass works only on Android; the using blocks dispose the Java
                 // references.
                 using(AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale"))
 
                 {
                     using(AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault"))
                     {
                         if (obj_Locale.Call<string>("getCountry") == "US")
                             locale = "en_us";
                     }
                 }
             }

             return locale;
         }
         #endregion
     }
 }
