/*
 * Sets Firebase Remote Config defaults and starts a fetch. When the fetch finishes, it activates
 * the values and calls m_OnDataFetched subscribers one time from Update. The key constants are
 * shared with the scripts that read these values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class InitRemoteConfig : MonoBehaviour
{
   /// <summary>
   /// Receives ActivateFetched's result, which subscribers get as newRemoteConfigValues.
   /// </summary>
   public static UnityAction<bool> m_OnDataFetched;
   public static bool m_DataFetched = false;
   public const string SIDE_BANNER_VERSION = "SideBanerVersion";
   public const string MORE_APPS_VERSION = "MoreAppsVersion";
   public const string MORE_APPS_ICON_VERSION = "MoreAppsIconVersion";
   
   public const string CROSS_PROMO_VERSION = "CrossPromoteVersion";
   public const string CROSS_PROMO_UNLOCK_TIME = "CrossPromoteUnlockTime";
   
   public const string ADS_PRIORITY = "AdsPriority";
   public const string CAN_WATCH_ADS = "CanWatchAds";
   public const string PUSH_NOTIFICATION_VERSION = "PushNotificationVesion";
   
   public const string XMAS = "ActivateXmasEvent";

   //For web requests
   public const string REQUEST_RETRY_TIMES = "RequestRetryTimes";
   
   public const int DefaultVersionInt = 0;
   public const string DefualtVersion = "0";


   private void Start ()
   {
      Init();
   }

   private void Update()
   {
      // The fetch continuation may run off Unity's main thread, so it only sets this flag. Update
      // then does the activation and the callbacks on the main thread.
      if(m_DataFetched)
      {
         var info = Firebase.RemoteConfig.FirebaseRemoteConfig.ActivateFetched();
         // No script may have subscribed by the time the fetch completes.
         m_OnDataFetched?.Invoke(info);
         // Clearing the delegate and disabling this component makes the notification happen a
         // single time.
         m_OnDataFetched = null;
         enabled = false;
         
      }
      
   }

   private void Init()
   {
      Dictionary<string, object> defaults = new Dictionary<string, object>();
      // The version defaults are the number 0, which readers compare as the string "0"
      // (DefualtVersion).
      defaults.Add(PUSH_NOTIFICATION_VERSION,  DefaultVersionInt);
      defaults.Add(SIDE_BANNER_VERSION, DefaultVersionInt);
      defaults.Add(MORE_APPS_VERSION, DefaultVersionInt);
      defaults.Add(MORE_APPS_ICON_VERSION, DefaultVersionInt);
      
      defaults.Add(CROSS_PROMO_VERSION, DefaultVersionInt);
      defaults.Add(XMAS, DefaultVersionInt);
      defaults.Add(CROSS_PROMO_UNLOCK_TIME, 20);
      
      defaults.Add(CAN_WATCH_ADS, false);
      
      string defaultPriority = "{\"m_Data\":[{\"m_Name\":\"IRONSOURCE\",\"m_Count\":2},{\"m_Name\":\"CROSSPROMO\",\"m_Count\":1}]}";
      defaults.Add(ADS_PRIORITY, defaultPriority);

      Firebase.RemoteConfig.FirebaseRemoteConfig.SetDefaults(defaults);
        
        
        System.Threading.Tasks.Task fetchTask =
            Firebase.RemoteConfig.FirebaseRemoteConfig.FetchAsync();
       fetchTask.ContinueWith(FetchComplete);
      

   }

   private void FetchComplete(System.Threading.Tasks.Task fetchTask)
   {
      // The flag is set whatever the task's outcome, so activation and notification still run
      // after a failed fetch.
      m_DataFetched = true;

   }
   
   
}
