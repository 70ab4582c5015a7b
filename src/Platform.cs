/*
 * Holds static delegate hooks for ads, purchases, analytics, time and connectivity that other code
 * invokes through Platform. Init fills them once with calls to static methods of an Android Java
 * class. Until then they stay null, and BuyItem, Online and Now check for that and fall back.
 * LogOnce calls Init itself and uses Pref keys to send each event at most once per key.
 */
using System;
using Libs;
using Libs.Unity;
using Libs.Unity.Attributes;
using Voxel;
using LitJson;
using UnityEngine;

public class Platform
{
    public static Action HideAd;
    public static Action<Rect> ShowAd = null;
    public static Action ShowVideoAd;
    public static Action HideVideoAd;
    public static Action ShowFullAd;
    public static Action ShowSmallFullAd;
    public static Action HideFullAd;
    public static Func<bool> IsFullScreenSmallShowing;
    public static Func<bool> IsVideoReady;
    public static Action MoreGame;
    public static Action<int> Buy;
    public static Action<bool> SetNotification;
    public static Action GetLastBuy;
    public static Action ReleaseLastBuy;
    public static Action<string> LogEvent;
    public static Action<string, string, string> LogEventWithParam;
    public static Func<long> GetTime;
    public static Func<bool> IsOnline;
    public static Action<string> ShowMessage;
    public static Action Rate;
    /// <summary>
    /// Set on the first Init call, so later calls return at once and the delegates are not rebuilt.
    /// </summary>
    static bool init;
    static DateTime time;
    public static AndroidJavaObject android;
    public static bool Online
    {
        get
        {
            // With no hook assigned, the game treats itself as online.
            return IsOnline == null ? true : IsOnline();
        }
    }

    public static void Init()
    {
        if (init)
            return;
        init = true;
        try
        {
            android = new AndroidJavaObject("com.pribeto.blockworldcraft.Util");
            MoreGame = delegate
            {
                android.CallStatic("ShowMoreGame");
            };

            ShowAd = delegate(Rect rect)
            {
                // The AdFree key in Pref makes the ad hooks return early.
                if (Pref.HasKey("AdFree"))
                {
                    return;
                }
            };

            HideAd = delegate
            {
                android.CallStatic("SetAdVisible", false, 0, 0, 0, 0);
            };

            ShowFullAd = delegate
            {
                if (Pref.HasKey("AdFree"))
                {
                    return;
                }
            };

            HideFullAd = delegate
            {
                return;
            };

            Rate = delegate
            {
                android.CallStatic("Rate");
            };

            IsOnline = delegate
            {
                return android.CallStatic<bool>("IsOnline");
            };

            Buy = delegate(int i)
            {
                android.CallStatic("Buy", new object[] { i });
            };

            GetTime = delegate
            {
                return android.CallStatic<long>("GetTime");
            };

            ShowSmallFullAd = delegate
            {
                if (Pref.HasKey("AdFree"))
                {
                    return;
                }
            };

            IsFullScreenSmallShowing = delegate
            {
                return android.CallStatic<bool>("IsFullScreenSmallShowing");
            };

            IsVideoReady = delegate
            {
                return android.CallStatic<bool>("IsVideoReady");
            };

            SetNotification = delegate(bool enable)
            {
                android.CallStatic("SetNotification", enable);
            };

            ShowMessage = delegate(string msg)
            {
                android.CallStatic("ShowMessage", msg);
            };

            LogEvent = delegate(string str)
            {
                android.CallStatic("FlurryEvent", str);
            };

            LogEventWithParam = delegate(string tag, string name, string value)
            {
                android.CallStatic("FlurryEvent", tag, name, value);
            };

            GetLastBuy = delegate
            {
                android.CallStatic("GetLastBuy");
            };

            ReleaseLastBuy = delegate
            {
                Debug.LogError("ReleaseBuy");
                android.CallStatic("ReleaseBuy");
            };

            ShowVideoAd = delegate
            {
                Debug.LogError("SHow video");
                android.CallStatic("ShowVideoAd");
                // The loaded flag is cleared once a video is requested.
                AndroidListener.VideoLoaded = false;
            };
        }
        catch (Exception e)
        {
            // If creating the Java object or any hook fails, the error is logged and the
            // application quits, with init already set.
            Debug.LogError(e);
            Application.Quit();
        }
    }

    public static void BuyItem(int id)
    {
        if (Buy != null)
            Buy(id);
    }

    public static DateTime Now()
    {

        if (GetTime != null)
        {
            // GetTime is read as milliseconds since the Unix epoch in UTC: 86400000 gives 2
            // January 1970 UTC, which is then converted to local time.
            var now = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(GetTime());
            now = now.ToLocalTime();
            return now;
        }
        // Without the hook, the device clock is used.
        return DateTime.Now;
    }

    public static void LogOnce(String e)
    {
        Init();
        var str = "Event-" + e;
        // The Pref key marks the event as sent, so LogOnce("Start") logs on the first call and
        // returns early on every later one.
        if (Pref.HasKey(str))
        {
            return;
        }
        Pref.SetInt(str, 1);
        LogEvent(e);
    }

    public static void LogOnce(String e, String name, String value)
    {
        Init();
        // The key includes the parameter name but not the value, so a later call with the same
        // event and name but a different value is skipped.
        var str = "Event-" + e + "-" + name;
        if (Pref.HasKey(str))
        {
            return;
        }
        Pref.SetInt(str, 1);
        LogEventWithParam(e, name, value);
    }
}
