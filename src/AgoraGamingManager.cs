/*
 * Creates the voice-chat RTC engine once, wires logging handlers to its events, and exposes join
 * and leave calls for UI buttons. SingletonAwake turns off vsync and sets the frame rate to 30.
 * Start builds the engine from appId and subscribes handlers that only write to the Unity log. It
 * then sets the log filter, the game channel profile and speakerphone output. Update polls the
 * engine every frame once it exists. JoinChannel and LeaveChannel call the engine directly, so
 * Start must have run before either is used.
 */
using UnityEngine;

public class AgoraGamingManager : GameFramework.Singleton<AgoraGamingManager>
{
    /// <summary>
    /// Passed to getEngine in Start; being static, it is the same for every instance.
    /// </summary>
    static string appId = "YOUR_AGORA_APP_ID";

    /// <summary>
    /// Set in Start before the engine is created, so the setup block runs at most once per
    /// instance. Initialized reads it.
    /// </summary>
    bool initialized = false;

    /// <summary>
    /// Static, so it is shared by every instance; Update and both button methods read it.
    /// </summary>
    static agora_gaming_rtc.IRtcEngineForGaming mRtcEngine;

    public bool Initialized
    {
        get
        {
            return this.initialized;
        }
    }

    protected override void SingletonAwake()
    {
        base.SingletonAwake();

        // Unity ignores targetFrameRate while vSyncCount is non-zero, so vsync is turned off first
        // for the 30 fps cap to apply.
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 30;
    }
    void Start()
    {

        if (!initialized)
        {
            initialized = true;
            mRtcEngine = agora_gaming_rtc.RtcEngineForGaming.getEngine(appId);

            // Each handler below only formats its arguments into one Debug.Log line; none changes
            // any state of this class.
            mRtcEngine.OnJoinChannelSuccess += (channelName, uid, elapsed) =>
            {
                string msg = string.Format("joinChannel callback uid: {0}, channel: {1}, version: {2}",
                    uid, channelName, agora_gaming_rtc.RtcEngineForGaming.GetSdkVersion());
                Debug.Log(msg);
            };
            mRtcEngine.OnLeaveChannel += (stats) =>
            {
                string msg = string.Format("onLeaveChannel callback duration {0}, tx: {1}, rx: {2}, tx kbps: {3}, rx kbps: {4}",
                    stats.duration, stats.txBytes, stats.rxBytes, stats.txKBitRate, stats.rxKBitRate);
                Debug.Log(msg);
            };
            mRtcEngine.OnUserJoined += (uid, elapsed) =>
            {
                string msg = string.Format("onUserJoined callback uid {0} {1}", uid, elapsed);
                Debug.Log(msg);
            };
            mRtcEngine.OnUserOffline += (uid, reason) =>
            {
                string msg = string.Format("onUserOffline callback uid {0} {1}", uid, reason);
                Debug.Log(msg);
            };
            mRtcEngine.OnVolumeIndication += (speakers, speakerNumber, totalVolume) =>
            {
                // With no speakers reported, only the total volume is logged; otherwise the loop
                // logs uid and volume for each of the first speakerNumber entries.
                if (speakerNumber == 0 || speakers == null)
                {
                    Debug.Log(string.Format("onVolumeIndication only local {0}", totalVolume));
                }

                for (int idx = 0; idx < speakerNumber; idx++)
                {
                    string format = string.Format("{0} onVolumeIndication {1} {2}", speakerNumber, speakers[idx].uid, speakers[idx].volume);
                    Debug.Log(format);
                }
            };
            mRtcEngine.OnUserMuted += (uid, muted) =>
            {
                string msg = string.Format("onUserMuted callback uid {0} {1}", uid, muted);
                Debug.Log(msg);
            };
            mRtcEngine.OnWarning += (warn, msg) =>
            {
                string description = agora_gaming_rtc.RtcEngineForGaming.GetErrorDescription(warn);
                string format = string.Format("onWarning callback {0} {1} {2}", warn, msg, description);
                Debug.Log(format);
            };
            mRtcEngine.OnError += (error, msg) =>
            {
                string description = agora_gaming_rtc.RtcEngineForGaming.GetErrorDescription(error);
                string format = string.Format("onError callback {0} {1} {2}", error, msg, description);
                Debug.Log(format);
            };
            // Besides the traffic statistics, each stats callback also reads the audio mixing
            // duration and current position from the engine and logs them.
            mRtcEngine.OnRtcStats += (stats) =>
            {
                string msg = string.Format("onRtcStats callback duration {0}, tx: {1}, rx: {2}, tx kbps: {3}, rx kbps: {4}, tx(a) kbps: {5}, rx(a) kbps: {6} users {7}",
                    stats.duration, stats.txBytes, stats.rxBytes, stats.txKBitRate, stats.rxKBitRate,
                    stats.txAudioKBitRate, stats.rxAudioKBitRate, stats.users
                    );
                Debug.Log(msg);

                int dur = mRtcEngine.GetAudioMixingDuration();
                int pos = mRtcEngine.GetAudioMixingCurrentPosition();
                string format2 = string.Format("Mixing File Meta {0}, {1}", dur, pos);
                Debug.Log(format2);
            };
            mRtcEngine.OnAudioRouteChanged += (route) =>
            {
                string format = string.Format("onAudioRouteChanged {0}", route);
                Debug.Log(format);
            };
            mRtcEngine.OnRequestChannelKey += () =>
            {
                string format = string.Format("OnRequestChannelKey");
                Debug.Log(format);
            };
            mRtcEngine.OnConnectionInterrupted += () =>
            {
                string format = string.Format("OnConnectionInterrupted");
                Debug.Log(format);
            };
            mRtcEngine.OnConnectionLost += () =>
            {
                string format = string.Format("OnConnectionLost");
                Debug.Log(format);
            };


            // The four flags are OR-ed into one mask, so messages at any of these levels are
            // logged.
            mRtcEngine.SetLogFilter(agora_gaming_rtc.LOG_FILTER.INFO | agora_gaming_rtc.LOG_FILTER.WARNING | agora_gaming_rtc.LOG_FILTER.ERROR | agora_gaming_rtc.LOG_FILTER.CRITICAL);

            mRtcEngine.SetChannelProfile(agora_gaming_rtc.CHANNEL_PROFILE.CHANNEL_PROFILE_GAME);

            // Both the current output and the default route are set to the speakerphone.
            mRtcEngine.SetEnableSpeakerphone(true);
            mRtcEngine.SetDefaultAudioRouteToSpeakerphone(true);
        }
    }

    void Update()
    {
        // Null until Start has created the engine, so polling is skipped before then.
        if (mRtcEngine != null)
        {
            mRtcEngine.Poll(); // call this to handle rtc messages (if need)
        }
    }

    #region -- Button Events ---

    /// <summary>
    /// A null or empty name is logged and then ignored. Otherwise the call passes "extra" as the
    /// info string and 0 as the uid, and the OnJoinChannelSuccess handler logs the uid the engine
    /// reports.
    /// </summary>
    public void JoinChannel(string channelName)
    {
        Debug.Log("tap joinChannel with channel name " + channelName);
        if (string.IsNullOrEmpty(channelName))
        {
            return;
        }
        mRtcEngine.JoinChannel(channelName, "extra", 0);
    }

    /// <summary>
    /// The OnLeaveChannel handler registered in Start logs the session statistics that follow this
    /// call.
    /// </summary>
    public void LeaveChannel()
    {
        mRtcEngine.LeaveChannel();
    }
    #endregion
}
