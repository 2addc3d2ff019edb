// Stand-in for the Agora voice SDK (agora_gaming_rtc): the engine, its settings and its queued callbacks; no audio.
using System;
using System.Collections.Generic;

namespace agora_gaming_rtc
{
    [Flags]
    public enum LOG_FILTER { INFO = 1, WARNING = 2, ERROR = 4, CRITICAL = 8 }

    public enum CHANNEL_PROFILE { CHANNEL_PROFILE_GAME }

    public enum AUDIO_ROUTE { DEFAULT, SPEAKERPHONE }

    public enum USER_OFFLINE_REASON { QUIT, DROPPED }

    public class RtcStats
    {
        public uint duration, txBytes, rxBytes, txKBitRate, rxKBitRate, txAudioKBitRate, rxAudioKBitRate, users;
    }

    public class AudioVolumeInfo
    {
        public uint uid, volume;
    }

#pragma warning disable CS0067 // events of remote users and the network: nothing raises them without a real network
    /// Callbacks are queued by JoinChannel and LeaveChannel (and every 2 s in a channel, OnRtcStats)
    /// and reach the handlers only in Poll, on the calling thread.
    public abstract class IRtcEngineForGaming
    {
        public event Action<string, uint, int> OnJoinChannelSuccess;
        public event Action<RtcStats> OnLeaveChannel;
        public event Action<uint, int> OnUserJoined;
        public event Action<uint, USER_OFFLINE_REASON> OnUserOffline;
        public event Action<AudioVolumeInfo[], int, int> OnVolumeIndication;
        public event Action<uint, bool> OnUserMuted;
        public event Action<int, string> OnWarning;
        public event Action<int, string> OnError;
        public event Action<RtcStats> OnRtcStats;
        public event Action<AUDIO_ROUTE> OnAudioRouteChanged;
        public event Action OnRequestChannelKey;
        public event Action OnConnectionInterrupted;
        public event Action OnConnectionLost;
#pragma warning restore CS0067

        readonly List<Action> queue = new List<Action>();
        string channel;
        uint nextUid = 1000;
        long joinedAt, lastStats;

        static long Now => Environment.TickCount64;

        RtcStats Stats() => new RtcStats { duration = channel == null ? 0 : (uint)((Now - joinedAt) / 1000), users = channel == null ? 0u : 1u };

        /// Queues OnJoinChannelSuccess; a uid of 0 is assigned one.
        public int JoinChannel(string channelName, string info, uint uid)
        {
            channel = channelName;
            joinedAt = lastStats = Now;
            uid = uid != 0 ? uid : nextUid++;
            queue.Add(() => OnJoinChannelSuccess?.Invoke(channelName, uid, (int)(Now - joinedAt)));
            return 0;
        }

        /// Queues OnLeaveChannel with the stats of the call.
        public int LeaveChannel()
        {
            var stats = Stats();
            channel = null;
            queue.Add(() => OnLeaveChannel?.Invoke(stats));
            return 0;
        }

        /// Delivers everything queued, first queueing OnRtcStats when 2 s have passed in a channel.
        public void Poll()
        {
            if (channel != null && Now - lastStats >= 2000)
            {
                lastStats = Now;
                var stats = Stats();
                queue.Add(() => OnRtcStats?.Invoke(stats));
            }
            var due = queue.ToArray();
            queue.Clear();
            foreach (var callback in due) callback();
        }

        public int SetLogFilter(LOG_FILTER filter) => 0;
        public int SetChannelProfile(CHANNEL_PROFILE profile) => 0;
        public int SetEnableSpeakerphone(bool speakerphone) => 0;
        public int SetDefaultAudioRouteToSpeakerphone(bool speakerphone) => 0;
        public int GetAudioMixingDuration() => 0;
        public int GetAudioMixingCurrentPosition() => 0;
    }

    public sealed class RtcEngineForGaming : IRtcEngineForGaming
    {
        static RtcEngineForGaming engine;

        RtcEngineForGaming()
        {
        }

        /// The one engine, made the first time.
        public static IRtcEngineForGaming getEngine(string appId) => engine ??= new RtcEngineForGaming();

        /// For tests only: the next getEngine makes a new engine, as a new run of the game would
        /// (each test's scene makes its own AgoraGamingManager, which subscribes once).
        internal static void Destroy() => engine = null;

        public static string GetSdkVersion() => "stand-in 1.0";

        public static string GetErrorDescription(int code) => code == 0 ? "no error" : "error " + code;
    }
}
