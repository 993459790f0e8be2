/*
 * Chooses among registered ad providers for interstitials, rewarded videos and banners, and keeps
 * them loaded on timers. Init splits one provider list by interface into three lists. Update
 * drives the rest: it reshuffles interstitial and video order every 60 seconds, asks the front
 * provider to cache interstitials every 7 seconds and videos every 17, and retries a banner every
 * 30. Show calls take the first cached provider and move it to the back of its list, so providers
 * take turns. Each rewarded video result is stamped into one of four PlayerPrefs slots, which
 * IsVideoAvailable reads to limit videos to four per 10 hours.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class AdsMediator : MonoBehaviour
{
    /// <summary>
    /// Carries whether a rewarded video earned its reward; providers raise it through VideoResult
    /// and HandleVideoResult reads Success from it.
    /// </summary>
    public class VideoResultEventArgs : EventArgs
    {
        public VideoResultEventArgs(bool success)
        {
            Success = success;
        }
        public bool Success { get; private set; }
    }

    /// <summary>
    /// Set by the static constructor on first access to the type, so the type supplies its own
    /// single instance.
    /// </summary>
    public static AdsMediator Instance { get; private set; }

    //cooldown in seconds
    private const float DEFAULT_INTERSTITIAL_SHOW_COOLDOWN = 60f;
    private const float RESORT_TIMER = 60f;
    private const float CACHE_INTERSTITIAL_INTERVAL = 7f;
    private const float CACHE_VIDEO_INTERVAL = 17f;
    private const float BANNER_CHECK_INTERVAL = 30f;
    private const float JUST_INTERACTED_TIMEOUT = 2f;
    private const float PROVIDER_RETURN_TIMEOUT = 3f;
    /// <summary>
    /// Video limit: four timestamp slots, each freed once it is at least 10 hours old; with all
    /// four stamped at hour 100, no video is available again until hour 110.
    /// </summary>
    private const float VIDEO_LIMIT_QTT = 4f;
    private const float VIDEO_LIMIT_HOURS_CD = 10f;
    /// <summary>
    /// Slot keys are this prefix plus an index from 0 to 3; each value is an hour count stored as a
    /// string.
    /// </summary>
    private readonly string PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS = "HourStampVideoWatched";

    /// <summary>
    /// Starts one second short of the 30-second interval, so the first banner attempt comes about
    /// one second after start.
    /// </summary>
    private float mBannerCheckElapsed = BANNER_CHECK_INTERVAL - 1f;
    private float mInterstitialShowCooldown;

    private List<IInterstitialProvider> mInterstitialProviderArray;
    private List<IVideoProvider> mVideoProvidersArray;
    private List<IBannerProvider> mBannerProvidersArray;

    public bool IsShowingVideo { get; private set; }
    public bool IsShowingInterstitial { get; private set; }
    /// <summary>
    /// Cleared while an interstitial is on screen; Update then skips both cache calls, but their
    /// timers keep counting and fire as soon as caching resumes.
    /// </summary>
    private bool mCaching = true;
    private float mShowInterstitialElapsed;
    private float mCacheInterstitialElapsed;
    private float mCacheVideoElapsed;
    private float mResortElapsed;
    private bool mInitialized;
    private Coroutine mProviderReturnTimeOutRoutine;
    /// <summary>
    /// Set when a provider is asked to show; the first of the provider callback and the timeout
    /// clears it, so the other one is ignored.
    /// </summary>
    private bool mWaitingProviderReturn;
    private Action mVideoStartedAction;
    private Action mVideoFinishedAction;
    private Action<bool> mVideoResultAction;
    private bool mBannerEnabled;
    /// <summary>
    /// Cache calls since the last reshuffle; zero means the front provider gets the first try
    /// before any rotation.
    /// </summary>
    private int mCacheVideoCount;
    private int mCacheInterstitialCount;

    public event EventHandler<VideoResultEventArgs> VideoResult;
    public event EventHandler<EventArgs> VideoStarted;
    public event EventHandler<EventArgs> VideoFinished;

    public bool ReadyToShowInterstitial => mShowInterstitialElapsed >= mInterstitialShowCooldown;
    /// <summary>
    /// True for two seconds after a successful interstitial, because InterstitialProviderReturn
    /// resets the elapsed time to zero.
    /// </summary>
    public bool JustInteractedWithInterstitial => mShowInterstitialElapsed <= JUST_INTERACTED_TIMEOUT;

    /// <summary>
    /// Runs once, on first access to the type, and builds the GameObject that holds the instance.
    /// </summary>
    static AdsMediator()
    {
        Instance = new GameObject("AdsMediator").AddComponent<AdsMediator>();
    }

    private void Awake()
    {
        // Keeps the mediator alive across scene loads, so timers, lists and counters persist.
        DontDestroyOnLoad(this);
        IsShowingInterstitial = false;
        IsShowingVideo = false;
    }

    /// <summary>
    /// Interstitial and video order is shuffled by a random key per provider. Banners are ordered
    /// by ascending GetBannerPriority.
    /// </summary>
    private void SortProviderArrays()
    {
        // Each provider gets a fresh random key on every call, so each reshuffle gives a new
        // order.
        mInterstitialProviderArray = new List<IInterstitialProvider>(mInterstitialProviderArray.NewOrderBy(provider => Random.Range(0f, 1f)));
        mVideoProvidersArray = new List<IVideoProvider>(mVideoProvidersArray.NewOrderBy(provider => Random.Range(0f, 1f)));
        mBannerProvidersArray.Sort((a, b) =>
        {
            return a.GetBannerPriority() - b.GetBannerPriority();
        });
    }

    /// <summary>
    /// Must run before the mediator does anything useful: until mInitialized is set, show calls do
    /// nothing or report failure and availability checks return false. A provider implementing
    /// several interfaces goes into each matching list.
    /// </summary>
    public void Init(List<IAdProvider> adsProviderArray, bool bannerEnabled, float interstitialShowCooldown = DEFAULT_INTERSTITIAL_SHOW_COOLDOWN)
    {
        mInterstitialProviderArray = new List<IInterstitialProvider>(adsProviderArray.Where(adProvider => adProvider is IInterstitialProvider).Select(interstitialProvider => interstitialProvider as IInterstitialProvider));

        // Old devices get an empty video list, so IsVideoAvailable stays false and no video
        // handlers are attached.
        if (StartScene.IsDeviceTooOld()) {
            mVideoProvidersArray = new List<IVideoProvider>();
        } else {
            mVideoProvidersArray = new List<IVideoProvider>(adsProviderArray.Where(adProvider => adProvider is IVideoProvider).Select(videoProvider => videoProvider as IVideoProvider));
        }

        mBannerProvidersArray = new List<IBannerProvider>(adsProviderArray.Where(adProvider => adProvider is IBannerProvider).Select(bannerProvider => bannerProvider as IBannerProvider));
        SortProviderArrays();
        // Every video provider reports to the same three handlers, which update state and forward
        // to both the registered actions and this class's events.
        mVideoProvidersArray.ForEach(videoProvider =>
        {
            videoProvider.VideoStarted += HandleVideoStarted;
            videoProvider.VideoFinished += HandleVideoFinished;
            videoProvider.VideoResult += HandleVideoResult;
        });
        mInterstitialShowCooldown = interstitialShowCooldown;
        // Half the cooldown counts as already passed: with the default 60 seconds, the first
        // interstitial can show 30 seconds after Init.
        mShowInterstitialElapsed = mInterstitialShowCooldown / 2;
        mBannerEnabled = bannerEnabled;
        // Missing slots are seeded with hour 0, so the parsing in the limit check and in
        // HandleVideoResult always finds a number.
        for (int i = 0; i < VIDEO_LIMIT_QTT; i++)
        {
            if (!PlayerPrefs.HasKey(PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS + i))
            {
                PlayerPrefs.SetString(PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS + i, "0");
            }
        }
        mInitialized = true;
    }

    /// <summary>
    /// The video handlers invoke these actions directly, so they must be set before any provider
    /// raises a video event.
    /// </summary>
    public void SetVideoActions(Action videoStartedAction, Action videoFinishedAction, Action<bool> videoResultAction)
    {
        mVideoStartedAction = videoStartedAction;
        mVideoFinishedAction = videoFinishedAction;
        mVideoResultAction = videoResultAction;
    }

    public bool IsBannerShown()
    {
        if (mInitialized)
        {
            for (int i = 0; i < mBannerProvidersArray.Count; i++)
            {
                if (mBannerProvidersArray[i].IsBannerShown())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shows a banner from the front provider only when no provider reports a shown banner, then
    /// rotates that provider to the back so the next attempt uses another one.
    /// </summary>
    private void TryShowBanner()
    {
        if (mInitialized && mBannerEnabled && mBannerProvidersArray.Count > 0 && !IsBannerShown())
        {
            mBannerProvidersArray[0].ShowBanner();
            var master = mBannerProvidersArray[0];
            mBannerProvidersArray.RemoveAt(0);
            mBannerProvidersArray.Add(master);
        }
    }

    public void HideBanner()
    {
        if (mInitialized)
        {
            // Clearing the flag stops Update's periodic TryShowBanner from bringing banners back;
            // among these members only Init sets it.
            mBannerEnabled = false;
            for (int i = 0; i < mBannerProvidersArray.Count; i++)
            {
                mBannerProvidersArray[i].HideBanner();
            }
        }
    }
    /// <summary>
    /// The callback receives true and the concrete type of the provider that showed, or false and
    /// null. The call is refused at once while the cooldown runs; otherwise caching pauses until a
    /// result comes back.
    /// </summary>
    public void ShowInterstitial(Action<bool, Type> callback)
    {
        if (ReadyToShowInterstitial && mInitialized)
        {
            mCaching = false;
            IsShowingInterstitial = true;
            InternalShowInterstitial(0, callback);
        }
        else
        {
            callback.Invoke(false, null);
        }
    }
    /// <summary>
    /// Recurses from index to find the first cached provider; past the end of the list it restores
    /// caching and reports failure.
    /// </summary>
    private void InternalShowInterstitial(int index, Action<bool, Type> callback)
    {
        if (index < mInterstitialProviderArray.Count)
        {
            if (mInterstitialProviderArray[index].IsInterstitialCached())
            {
                IInterstitialProvider provider = mInterstitialProviderArray[index];
                mWaitingProviderReturn = true;
                // Arms a 3-second timeout before asking the provider; if that fires first, the
                // show is reported as failed and the later provider answer is dropped.
                mProviderReturnTimeOutRoutine = AsyncManager.ExecuteAction(null, PROVIDER_RETURN_TIMEOUT, () =>
                {
                    InterstitialProviderReturn(provider, callback, false);
                });
                provider.ShowInterstitial(result =>
                {
                    InterstitialProviderReturn(provider, callback, result);
                });
            }
            else
            {
                InternalShowInterstitial(index + 1, callback);
            }
        }
        else
        {
            mCaching = true;
            IsShowingInterstitial = false;
            callback.Invoke(false, null);
        }
    }
    /// <summary>
    /// Receives both the provider's answer and the timeout; the mWaitingProviderReturn guard lets
    /// only the first of them through.
    /// </summary>
    private void InterstitialProviderReturn(IInterstitialProvider master, Action<bool, Type> callback, bool result)
    {
        if (mWaitingProviderReturn)
        {
            mWaitingProviderReturn = false;
            if (mProviderReturnTimeOutRoutine != null)
            {
                AsyncManager.Stop(mProviderReturnTimeOutRoutine);
                mProviderReturnTimeOutRoutine = null;
            }

            if (result)
            {
                // On success the provider moves to the back, the new front is prefetched, and both
                // the cooldown and the interstitial cache timer restart from zero.
                mInterstitialProviderArray.Remove(master);
                mInterstitialProviderArray.Add(master);
                if (!mInterstitialProviderArray[0].IsInterstitialCached())
                {
                    mInterstitialProviderArray[0].CacheInterstitial();
                }
                mShowInterstitialElapsed = 0f;
                mCacheInterstitialElapsed = 0f;
                mCaching = true;
                IsShowingInterstitial = false;
                callback.Invoke(result, master.GetType());
            }
            else
            {
                mCaching = true;
                IsShowingInterstitial = false;
                callback.Invoke(result, null);
            }
        }
    }

    /// <summary>
    /// Acts only when the front provider has nothing cached. The first call after a reshuffle
    /// caches the front; later calls treat the empty front as failed, rotate it to the back and
    /// cache the next. Example with A, B: count 0 caches A; seven seconds later, if A is still
    /// empty, B moves to the front and caches.
    /// </summary>
    private void CacheInterstitial()
    {
        if (mInitialized)
        {
            if (mInterstitialProviderArray.Count > 0 && !mInterstitialProviderArray[0].IsInterstitialCached())
            {
                if (mCacheInterstitialCount != 0)
                {
                    IInterstitialProvider master = mInterstitialProviderArray[0];
                    mInterstitialProviderArray.RemoveAt(0);
                    mInterstitialProviderArray.Add(master);
                }
                mInterstitialProviderArray[0].CacheInterstitial();
            }
            ++mCacheInterstitialCount;
        }
    }
    /// <summary>
    /// Same rotation rule as CacheInterstitial, applied to the video list with its own counter.
    /// </summary>
    private void CacheVideo()
    {
        if (mInitialized)
        {
            if (mVideoProvidersArray.Count > 0 && !mVideoProvidersArray[0].IsVideoCached())
            {
                if (mCacheVideoCount != 0)
                {
                    IVideoProvider master = mVideoProvidersArray[0];
                    mVideoProvidersArray.RemoveAt(0);
                    mVideoProvidersArray.Add(master);
                }
                mVideoProvidersArray[0].CacheVideo();
            }
            ++mCacheVideoCount;
        }
    }

    public bool IsInterstitialAvailable()
    {
        if (mInitialized)
        {
            for (int i = 0; i < mInterstitialProviderArray.Count; i++)
            {
                if (mInterstitialProviderArray[i].IsInterstitialCached())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Needs both a free slot under the hourly limit and at least one provider with a cached video.
    /// </summary>
    public bool IsVideoAvailable()
    {
        if (mInitialized && IsVideoAvailableBecauseOfLimit())
        {
            for (int i = 0; i < mVideoProvidersArray.Count; i++)
            {
                if (mVideoProvidersArray[i].IsVideoCached())
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when any of the four slots is 10 or more hours old. Example: slots at hours 95, 98,
    /// 100, 101 and current hour 105 give 10, 7, 5 and 4 hours elapsed, so one slot is free.
    /// </summary>
    private bool IsVideoAvailableBecauseOfLimit()
    {
        long currentHour = Util.TicksToHours(DateTime.Now.Ticks);
        bool gotOneAvailable = false;

        for (int i = 0; i < VIDEO_LIMIT_QTT; i++)
        {
            long timeStampHour = long.Parse(PlayerPrefs.GetString(PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS + i));

            long hoursElapsed = currentHour - timeStampHour;

            Debug.Log("Video " + i + ": " + hoursElapsed + " hours since it was watched");

            if (hoursElapsed >= VIDEO_LIMIT_HOURS_CD)
            {
                gotOneAvailable = true;
            }
        }
        return gotOneAvailable;
    }

    /// <summary>
    /// Checks only caching, not the hourly limit, which IsVideoAvailable covers. Shows the first
    /// cached provider in list order, moves it to the back, prefetches the new front and restarts
    /// the video cache timer.
    /// </summary>
    public void ShowVideo()
    {
        if (mInitialized)
        {
            for (int i = 0; i < mVideoProvidersArray.Count; i++)
            {
                if (mVideoProvidersArray[i].IsVideoCached())
                {
                    mVideoProvidersArray[i].ShowVideo();
                    var master = mVideoProvidersArray[i];
                    mVideoProvidersArray.RemoveAt(i);
                    mVideoProvidersArray.Add(master);
                    if (!mVideoProvidersArray[0].IsVideoCached())
                    {
                        mVideoProvidersArray[0].CacheVideo();
                    }
                    mCacheVideoElapsed = 0f;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// IsShowingVideo follows the provider's started and finished events.
    /// </summary>
    private void HandleVideoStarted(object sender, EventArgs e)
    {
        IsShowingVideo = true;
        mVideoStartedAction();
        if (VideoStarted != null)
        {
            VideoStarted(sender, e);
        }
    }

    private void HandleVideoFinished(object sender, EventArgs e)
    {
        IsShowingVideo = false;
        mVideoFinishedAction();
        if (VideoFinished != null)
        {
            VideoFinished(sender, e);
        }
    }

    /// <summary>
    /// Runs for every result, success or not, and overwrites the oldest slot with the current hour,
    /// so the slot just stamped is the last to free up. The arguments must be VideoResultEventArgs,
    /// because Success is read from them.
    /// </summary>
    private void HandleVideoResult(object sender, EventArgs e)
    {
        //time stampt video watched
        long currentHour = Util.TicksToHours(DateTime.Now.Ticks);
        long timeStampHour = long.MaxValue;
        int indexToUpdate = 0;

        for (int i = 0; i < VIDEO_LIMIT_QTT; i++)
        {
            long timeStampHourAux = long.Parse(PlayerPrefs.GetString(PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS + i));

            if (timeStampHourAux < timeStampHour)
            {
                timeStampHour = timeStampHourAux;
                indexToUpdate = i;
            }
        }
        PlayerPrefs.SetString(PREFS_KEY_PREFIX_VIDEO_WATCHED_TIMESTAMP_IN_HOURS + indexToUpdate, currentHour.ToString());

        mVideoResultAction((e as VideoResultEventArgs).Success);
        if (VideoResult != null)
        {
            VideoResult(sender, e as VideoResultEventArgs);
        }
    }

    private void Update()
    {
        // Capped at one second past the larger of the cooldown and the 2-second window, for
        // example 61 with the default cooldown, so after a long idle ReadyToShowInterstitial stays
        // true and JustInteractedWithInterstitial stays false.
        mShowInterstitialElapsed = Mathf.Min(mShowInterstitialElapsed + Time.deltaTime, Mathf.Max(mInterstitialShowCooldown, JUST_INTERACTED_TIMEOUT) + 1);
        mResortElapsed += Time.deltaTime;
        if (mResortElapsed >= RESORT_TIMER)
        {
            // Subtracting keeps the leftover time. The reshuffle also resets both cache counters,
            // so each new front provider gets its first try before any rotation.
            mResortElapsed -= RESORT_TIMER;
            SortProviderArrays();
            mCacheVideoCount = mCacheInterstitialCount = 0;
        }

        mCacheInterstitialElapsed += Time.deltaTime;
        if (mCacheInterstitialElapsed >= CACHE_INTERSTITIAL_INTERVAL && mCaching)
        {
            CacheInterstitial();
            mCacheInterstitialElapsed = 0f;
        }

        mCacheVideoElapsed += Time.deltaTime;
        if (mCacheVideoElapsed >= CACHE_VIDEO_INTERVAL && mCaching)
        {
            CacheVideo();
            mCacheVideoElapsed = 0f;
        }

        mBannerCheckElapsed += Time.deltaTime;
        if (mBannerCheckElapsed >= BANNER_CHECK_INTERVAL)
        {
            mBannerCheckElapsed = 0f;
            TryShowBanner();
        }
    }
}
