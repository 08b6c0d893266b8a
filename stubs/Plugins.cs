// Stands in for the plugins: OneSignal, OSNotification*, InAppBrowser, BrowserOpener, UM_* billing and SA_Singleton.
using System;
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum LOG_LEVEL
    {
        NONE,
        VERBOSE
    }

    public enum OSInFocusDisplayOption
    {
        Notification
    }

    public delegate void NotificationReceived(OSNotification notification);

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    // No push service exists here: the set-up is accepted and no notification is ever delivered.
    public sealed class UnityBuilder
    {
        public UnityBuilder HandleNotificationReceived(NotificationReceived handler)
        {
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            return this;
        }

        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            return this;
        }

        public void EndInit()
        {
        }
    }

    public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel)
    {
    }

    public static UnityBuilder StartInit(string appId)
    {
        return new UnityBuilder();
    }
}

public class OSNotificationPayload
{
    public string body;
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public enum DisplayType
    {
        Notification
    }

    public DisplayType displayType;
    public OSNotificationPayload payload;
}

public class OSNotificationAction
{
    public string actionID;
}

public class OSNotificationOpenedResult
{
    public OSNotificationAction action;
    public OSNotification notification;
}

public class InAppBrowser
{
    public class DisplayOptions
    {
        public bool displayURLAsPageTitle;
        public string pageTitle;
    }

    public static void OpenURL(string URL)
    {
        Application.OpenURL(URL);
    }

    /// <summary>
    /// The display options are ignored. The page opens through Application.OpenURL in the system
    /// browser, not in an in-app view.
    /// </summary>
    public static void OpenURL(string URL, DisplayOptions displayOptions)
    {
        Application.OpenURL(URL);
    }
}

public class BrowserOpener : MonoBehaviour
{
}

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    // Found or made on first use, on its own object that survives scene loads.
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                instance = go.AddComponent<T>();
            }
            return instance;
        }
    }
}

public class UM_InAppProduct
{
    public string id;
    public string IOSId;
    public string AndroidId;
    public bool IsConsumable;
}

public class GooglePurchaseTemplate
{
    public string originalJson;

    public override string ToString()
    {
        return originalJson;
    }
}

public class IOSStoreKitResult
{
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public GooglePurchaseTemplate Google_PurchaseInfo;
    public IOSStoreKitResult IOS_PurchaseInfo;
}

public class UM_InAppPurchaseManager : SA_Singleton<UM_InAppPurchaseManager>
{
    public static event Action<UM_PurchaseResult> OnPurchaseFlowFinishedAction;

    // Test hook: a test sets it to let the next purchase of a known product succeed; it clears itself then.
    public static bool TestPurchaseSucceeds;

    public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();

    private bool inited;
    private readonly Queue<UM_PurchaseResult> pending = new Queue<UM_PurchaseResult>();

    public void Init()
    {
        // Only a flag is set here; no store is contacted.
        inited = true;
    }

    // The store answers on a later frame, as the real purchase flow does.
    public void Purchase(string productId)
    {
        UM_PurchaseResult result = new UM_PurchaseResult();
        UM_InAppProduct product = InAppProducts.Find(p => p.id == productId);
        // Every other purchase, including any made before Init, ends with isSuccess false and no
        // purchase info.
        if (TestPurchaseSucceeds && inited && product != null)
        {
            TestPurchaseSucceeds = false;
            result.isSuccess = true;
            // Only the Google purchase data is filled in, and IOS_PurchaseInfo stays null even on
            // success. The order id and token are random, not issued by a store.
            result.Google_PurchaseInfo = new GooglePurchaseTemplate();
            result.Google_PurchaseInfo.originalJson = MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "orderId", "GPA." + Guid.NewGuid().ToString("N") },
                { "productId", product.AndroidId },
                { "purchaseToken", Guid.NewGuid().ToString("N") }
            });
        }
        pending.Enqueue(result);
    }

    private void Update()
    {
        while (pending.Count > 0)
        {
            UM_PurchaseResult result = pending.Dequeue();
            if (OnPurchaseFlowFinishedAction != null)
            {
                OnPurchaseFlowFinishedAction(result);
            }
        }
    }
}
