/*
 * Turns AppLovin event names, delivered as strings to onAppLovinEventReceived, into typed C#
 * events. Names are matched by substring and every check runs, so one name can raise several
 * events.
 */
using System;
using UnityEngine;

public class AppLovinEventListener : MonoBehaviour
{
    public event EventHandler<EventArgs> InterstitialDisplayed;
    public event EventHandler<EventArgs> InterstitialHidden;
    public event EventHandler<EventArgs> BannerDisplayed;
    public event EventHandler<EventArgs> VideoBegan;
    public event EventHandler<EventArgs> VideoStopped;
    public event EventHandler<EventArgs> RewardApproved;

    private void Awake()
    {
        // Keeps the listener alive across scenes so events can still reach it.
        DontDestroyOnLoad(this);
    }

    private void onAppLovinEventReceived(string eventName)
    {
        Debug.Log("AppLovin Event Received: " + eventName);

        if (eventName.Contains("DISPLAYEDBANNER"))
        {
            BannerDisplayed(this, EventArgs.Empty);
        }
        if (eventName.Contains("DISPLAYEDINTER"))
        {
            InterstitialDisplayed(this, EventArgs.Empty);
        }
        if (eventName.Contains("HIDDENINTER"))
        {
            InterstitialHidden(this, EventArgs.Empty);
        }
        if (eventName.Contains("VIDEOBEGAN"))
        {
            VideoBegan(this, EventArgs.Empty);
        }
        if (eventName.Contains("VIDEOSTOPPED"))
        {
            VideoStopped(this, EventArgs.Empty);
        }
        // A reward name that contains a vertical bar raises nothing.
        if (eventName.Contains("REWARDAPPROVED") && !eventName.Contains("|"))
        {
            RewardApproved(this, EventArgs.Empty);
        }
    }
}
