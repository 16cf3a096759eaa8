// Stand-in for the BASS audio library and its .NET wrapper (Un4seen.Bass), which no registry
// serves. It holds only the members NETAudioPlayer calls and does their work: HTTP/ICY streams of
// 16-bit PCM WAVE, their tags and metadata syncs, playback and levels. The sound card is a device,
// so a null device stands in for it: its output takes decoded samples at the stream's real-time
// rate, and its capture hands silent buffers at real-time rate.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Un4seen.Bass
{
    public delegate void DOWNLOADPROC(IntPtr buffer, int length, IntPtr user);
    public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);
    public delegate bool RECORDPROC(int handle, IntPtr buffer, int length, IntPtr user);

    public enum BASSConfig { BASS_CONFIG_NET_AGENT, BASS_CONFIG_NET_PREBUF, BASS_CONFIG_NET_PLAYLIST, BASS_CONFIG_WMA_PREBUF }
    public enum BASSInit { BASS_DEVICE_DEFAULT }
    public enum BASSError { BASS_OK, BASS_ERROR_FILEOPEN, BASS_ERROR_HANDLE, BASS_ERROR_FILEFORM, BASS_ERROR_NOTAVAIL }
    [Flags]
    public enum BASSFlag { BASS_DEFAULT = 0, BASS_RECORD_PAUSE = 0x8000, BASS_STREAM_STATUS = 0x800000 }
    public enum BASSChannelType { BASS_CTYPE_STREAM_WAV_PCM, BASS_CTYPE_STREAM_WMA, BASS_CTYPE_RECORD }
    public enum BASSStreamFilePosition { BASS_FILEPOS_CURRENT, BASS_FILEPOS_DOWNLOAD, BASS_FILEPOS_END, BASS_FILEPOS_WMA_BUFFER }
    public enum BASSSync { BASS_SYNC_META, BASS_SYNC_WMA_CHANGE }
    public enum BASSTag { BASS_TAG_ICY, BASS_TAG_HTTP, BASS_TAG_META, BASS_TAG_OGG }

    public class BASS_CHANNELINFO
    {
        public BASSChannelType ctype;
    }

    public static class BassNet
    {
        /// <summary>
        /// The licence check: this stand-in holds no key and accepts none, so the library stays
        /// unregistered, which changes nothing else.
        /// </summary>
        public static void Registration(string email, string registrationKey)
        {
        }
    }

    public static class Utils
    {
        public static int HighWord(int value)
        {
            return HighWord32(value);
        }

        public static int HighWord32(int value)
        {
            return (value >> 16) & 0xFFFF;
        }

        public static int LowWord32(int value)
        {
            return value & 0xFFFF;
        }
    }

    public static class Bass
    {
        public const int BASSVERSION = 0x204;

        private static readonly Dictionary<BASSConfig, object> config = new Dictionary<BASSConfig, object>();
        private static readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
        private static int lastHandle;
        [ThreadStatic]
        private static BASSError error;

        /// <summary>
        /// Sets this thread's error code and returns result.
        /// </summary>
        internal static T Error<T>(BASSError code, T result)
        {
            error = code;
            return result;
        }

        public static BASSError BASS_ErrorGetCode()
        {
            return error;
        }

        public static int BASS_GetVersion()
        {
            return BASSVERSION << 16;
        }

        public static bool BASS_SetConfig(BASSConfig option, int value)
        {
            lock (config)
                config[option] = value;
            return Error(BASSError.BASS_OK, true);
        }

        /// <summary>
        /// The pointer options are strings, copied here, so the caller may free its own.
        /// </summary>
        public static bool BASS_SetConfigPtr(BASSConfig option, IntPtr value)
        {
            lock (config)
                config[option] = Marshal.PtrToStringAnsi(value);
            return Error(BASSError.BASS_OK, true);
        }

        internal static object GetConfig(BASSConfig option)
        {
            object value;
            lock (config)
                config.TryGetValue(option, out value);
            return value;
        }

        /// <summary>
        /// Opens the null device's output; each playing channel feeds it on its own clock.
        /// </summary>
        public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win)
        {
            return Error(BASSError.BASS_OK, true);
        }

        public static bool BASS_RecordInit(int device)
        {
            return Error(BASSError.BASS_OK, true);
        }

        /// <summary>
        /// No plug-in file can be found for the null device.
        /// </summary>
        public static int BASS_PluginLoad(string file)
        {
            return Error(BASSError.BASS_ERROR_FILEOPEN, 0);
        }

        public static bool BASS_PluginFree(int handle)
        {
            return Error(BASSError.BASS_ERROR_HANDLE, false);
        }

        /// <summary>
        /// Stops the output: every channel pauses.
        /// </summary>
        public static bool BASS_Stop()
        {
            lock (channels)
                foreach (Channel channel in channels.Values)
                    channel.Playing = false;
            return Error(BASSError.BASS_OK, true);
        }

        /// <summary>
        /// Frees every channel, closing the streams' connections.
        /// </summary>
        public static bool BASS_Free()
        {
            List<Channel> all;
            lock (channels)
            {
                all = new List<Channel>(channels.Values);
                channels.Clear();
            }
            foreach (Channel channel in all)
                channel.Free();
            return Error(BASSError.BASS_OK, true);
        }

        internal static int Add(Channel channel)
        {
            lock (channels)
            {
                channel.Handle = ++lastHandle;
                channels[channel.Handle] = channel;
            }
            return Error(BASSError.BASS_OK, channel.Handle);
        }

        private static T Get<T>(int handle) where T : Channel
        {
            Channel channel;
            lock (channels)
                channels.TryGetValue(handle, out channel);
            return Error(channel is T ? BASSError.BASS_OK : BASSError.BASS_ERROR_HANDLE, channel as T);
        }

        public static int BASS_StreamCreateURL(string url, int offset, BASSFlag flags, DOWNLOADPROC proc, IntPtr user)
        {
            return NetStream.Open(url, flags, proc, user);
        }

        public static bool BASS_StreamFree(int handle)
        {
            NetStream stream = Get<NetStream>(handle);
            if (stream == null)
                return false;
            lock (channels)
                channels.Remove(handle);
            stream.Free();
            return true;
        }

        public static int BASS_RecordStart(int freq, int chans, BASSFlag flags, RECORDPROC proc, IntPtr user)
        {
            RecordChannel record = new RecordChannel(freq, chans, proc, user);
            int handle = Add(record);
            if ((flags & BASSFlag.BASS_RECORD_PAUSE) == 0)
                record.Play();
            return handle;
        }

        public static bool BASS_ChannelPlay(int handle, bool restart)
        {
            Channel channel = Get<Channel>(handle);
            if (channel == null)
                return false;
            channel.Play();
            return true;
        }

        public static BASS_CHANNELINFO BASS_ChannelGetInfo(int handle)
        {
            Channel channel = Get<Channel>(handle);
            return channel == null ? null : new BASS_CHANNELINFO { ctype = channel.Type };
        }

        /// <summary>
        /// The peak of the last 20 ms played, left in the low word and right in the high word;
        /// -1 when the handle is unknown or the channel is not playing.
        /// </summary>
        public static int BASS_ChannelGetLevel(int handle)
        {
            Channel channel = Get<Channel>(handle);
            return channel != null && channel.Playing ? channel.Level : -1;
        }

        public static long BASS_StreamGetFilePosition(int handle, BASSStreamFilePosition mode)
        {
            NetStream stream = Get<NetStream>(handle);
            return stream == null ? -1 : stream.GetFilePosition(mode);
        }

        public static string[] BASS_ChannelGetTags(int handle, BASSTag tags)
        {
            NetStream stream = Get<NetStream>(handle);
            return stream == null ? null : stream.GetTags(tags);
        }

        public static string[] BASS_ChannelGetTagsICY(int handle)
        {
            return BASS_ChannelGetTags(handle, BASSTag.BASS_TAG_ICY);
        }

        public static string[] BASS_ChannelGetTagsHTTP(int handle)
        {
            return BASS_ChannelGetTags(handle, BASSTag.BASS_TAG_HTTP);
        }

        public static string[] BASS_ChannelGetTagsMETA(int handle)
        {
            return BASS_ChannelGetTags(handle, BASSTag.BASS_TAG_META);
        }

        public static string[] BASS_ChannelGetTagsOGG(int handle)
        {
            return BASS_ChannelGetTags(handle, BASSTag.BASS_TAG_OGG);
        }

        public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user)
        {
            NetStream stream = Get<NetStream>(handle);
            return stream == null ? 0 : stream.SetSync(type, proc, user);
        }
    }
}
