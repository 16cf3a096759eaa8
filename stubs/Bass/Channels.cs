// The channels of the BASS stand-in and the null device that plays and records them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace Un4seen.Bass
{
    /// <summary>
    /// A channel on the null device. Once played, a thread of its own moves its samples at the
    /// real-time rate, even while paused, so a resumed channel does not catch up in a burst.
    /// </summary>
    internal abstract class Channel
    {
        internal int Handle;
        internal volatile bool Playing;
        internal volatile bool Freed;
        internal volatile int Level;
        protected int BytesPerSecond;
        protected int BlockAlign;
        private Thread clock;

        internal abstract BASSChannelType Type { get; }

        internal void Play()
        {
            Playing = true;
            if (clock == null)
            {
                clock = new Thread(Run) { IsBackground = true };
                clock.Start();
            }
        }

        internal virtual void Free()
        {
            Freed = true;
            Playing = false;
        }

        private void Run()
        {
            Stopwatch time = Stopwatch.StartNew();
            long done = 0;
            while (!Freed)
            {
                Thread.Sleep(20);
                long due = time.ElapsedMilliseconds * BytesPerSecond / 1000 / BlockAlign * BlockAlign;
                if (Playing && !Move((int)(due - done)))
                    Playing = false;
                done = due;
            }
        }

        /// <summary>
        /// Moves this many bytes of samples; false ends the playing.
        /// </summary>
        protected abstract bool Move(int bytes);
    }

    /// <summary>
    /// The null device's capture: silent 16-bit samples, handed to the RECORDPROC until it
    /// returns false or the recording is freed.
    /// </summary>
    internal class RecordChannel : Channel
    {
        private readonly RECORDPROC proc;
        private readonly IntPtr user;

        internal RecordChannel(int freq, int chans, RECORDPROC proc, IntPtr user)
        {
            BlockAlign = 2 * chans;
            BytesPerSecond = freq * BlockAlign;
            this.proc = proc;
            this.user = user;
        }

        internal override BASSChannelType Type
        {
            get { return BASSChannelType.BASS_CTYPE_RECORD; }
        }

        protected override bool Move(int bytes)
        {
            byte[] silence = new byte[bytes];
            GCHandle pinned = GCHandle.Alloc(silence, GCHandleType.Pinned);
            try
            {
                if (!proc(Handle, pinned.AddrOfPinnedObject(), bytes, user))
                    Freed = true;
            }
            finally
            {
                pinned.Free();
            }
            return !Freed;
        }
    }

    /// <summary>
    /// An HTTP or ICY stream of 16-bit PCM WAVE. A download thread takes the ICY metadata out of
    /// the audio and fills a bounded buffer; playing empties it into the null output.
    /// </summary>
    internal class NetStream : Channel
    {
        private const int BufferSeconds = 2;
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        private readonly TcpClient client;
        private readonly Stream net;
        private readonly string[] headers;
        private readonly bool icy;
        private readonly int metaInt;
        private int untilMeta;
        private string[] meta;
        private readonly List<Tuple<BASSSync, SYNCPROC, IntPtr>> syncs = new List<Tuple<BASSSync, SYNCPROC, IntPtr>>();
        private int channels;
        private int headerLength;
        private byte[] buffer;
        private int head;
        private int count;
        private long downloaded;
        private long played;
        private bool ended;

        internal override BASSChannelType Type
        {
            get { return BASSChannelType.BASS_CTYPE_STREAM_WAV_PCM; }
        }

        private NetStream(TcpClient client, string[] headers)
        {
            this.client = client;
            net = client.GetStream();
            this.headers = headers;
            icy = headers[0].StartsWith("ICY") || Array.Exists(headers, h => h.StartsWith("icy-", StringComparison.OrdinalIgnoreCase));
            metaInt = untilMeta = (int)HeaderValue("icy-metaint", 0);
        }

        /// <summary>
        /// Connects and sends the GET, hands the reply's header lines to the DOWNLOADPROC when
        /// BASS_STREAM_STATUS asks for them, reads the WAVE header and starts the download. Returns
        /// the handle, or 0 with the error code set.
        /// </summary>
        internal static int Open(string url, BASSFlag flags, DOWNLOADPROC proc, IntPtr user)
        {
            TcpClient client = new TcpClient();
            try
            {
                Uri uri = new Uri(url);
                client.Connect(uri.Host, uri.Port);
                Stream net = client.GetStream();
                byte[] request = Latin1.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.0\r\nHost: " + uri.Authority
                    + "\r\nUser-Agent: " + Bass.GetConfig(BASSConfig.BASS_CONFIG_NET_AGENT) + "\r\nIcy-MetaData: 1\r\n\r\n");
                net.Write(request, 0, request.Length);
                List<string> lines = new List<string>();
                for (string line = ReadLine(net); line != ""; line = ReadLine(net))
                    lines.Add(line);
                string[] status = lines[0].Split(' ');
                if (status.Length < 2 || status[1] != "200")
                    throw new IOException(lines[0]);
                if ((flags & BASSFlag.BASS_STREAM_STATUS) != 0 && proc != null)
                {
                    IntPtr text = Marshal.StringToHGlobalAnsi(string.Join("\0", lines) + "\0");
                    proc(text, 0, user);
                    Marshal.FreeHGlobal(text);
                }
                NetStream stream = new NetStream(client, lines.ToArray());
                if (!stream.ReadWaveHeader())
                {
                    client.Close();
                    return Bass.Error(BASSError.BASS_ERROR_FILEFORM, 0);
                }
                new Thread(stream.Download) { IsBackground = true }.Start();
                return Bass.Add(stream);
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is UriFormatException || e is ArgumentOutOfRangeException)
            {
                client.Close();
                return Bass.Error(BASSError.BASS_ERROR_FILEOPEN, 0);
            }
        }

        private static string ReadLine(Stream net)
        {
            StringBuilder line = new StringBuilder();
            for (int c = net.ReadByte(); c != '\n'; c = net.ReadByte())
            {
                if (c < 0)
                    throw new EndOfStreamException();
                if (c != '\r')
                    line.Append((char)c);
            }
            return line.ToString();
        }

        private long HeaderValue(string name, long otherwise)
        {
            foreach (string line in headers)
            {
                long value;
                if (line.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase) && long.TryParse(line.Substring(name.Length + 1).Trim(), out value))
                    return value;
            }
            return otherwise;
        }

        /// <summary>
        /// Reads the RIFF header up to the data chunk; its sizes may be unknown. False unless the
        /// audio is 16-bit PCM.
        /// </summary>
        private bool ReadWaveHeader()
        {
            byte[] riff = ReadAudio(12);
            if (Latin1.GetString(riff, 0, 4) != "RIFF" || Latin1.GetString(riff, 8, 4) != "WAVE")
                return false;
            headerLength = 12;
            bool format = false;
            while (true)
            {
                byte[] chunk = ReadAudio(8);
                string id = Latin1.GetString(chunk, 0, 4);
                int size = BitConverter.ToInt32(chunk, 4);
                headerLength += 8;
                if (id == "data")
                    break;
                byte[] body = ReadAudio(size + (size & 1));
                headerLength += body.Length;
                if (id == "fmt ")
                {
                    format = BitConverter.ToInt16(body, 0) == 1 && BitConverter.ToInt16(body, 14) == 16;
                    channels = BitConverter.ToInt16(body, 2);
                    BlockAlign = 2 * channels;
                    BytesPerSecond = BitConverter.ToInt32(body, 4) * BlockAlign;
                }
            }
            if (!format || channels < 1)
                return false;
            // The whole file fits when its length is known, else BufferSeconds of audio.
            long length = HeaderValue("Content-Length", -1);
            buffer = new byte[length > headerLength ? length - headerLength : BufferSeconds * BytesPerSecond];
            return true;
        }

        private byte[] ReadAudio(int length)
        {
            return ReadExactly(length, ReadAudio);
        }

        private static byte[] ReadExactly(int length, Func<byte[], int, int, int> read)
        {
            byte[] data = new byte[length];
            for (int done = 0; done < length; )
            {
                int n = read(data, done, length - done);
                if (n == 0)
                    throw new EndOfStreamException();
                done += n;
            }
            return data;
        }

        /// <summary>
        /// Reads audio bytes; with icy-metaint, the metadata block after every metaint bytes is
        /// taken out and kept as the META tags.
        /// </summary>
        private int ReadAudio(byte[] data, int offset, int length)
        {
            if (metaInt > 0)
            {
                if (untilMeta == 0)
                {
                    ReadMeta();
                    untilMeta = metaInt;
                }
                length = Math.Min(length, untilMeta);
            }
            int n = net.Read(data, offset, length);
            untilMeta -= n;
            return n;
        }

        private void ReadMeta()
        {
            int size = net.ReadByte();
            if (size < 0)
                throw new EndOfStreamException();
            if (size == 0)
                return;
            string text = Latin1.GetString(ReadExactly(size * 16, net.Read)).TrimEnd('\0');
            Tuple<BASSSync, SYNCPROC, IntPtr>[] set;
            lock (this)
            {
                if (meta != null && meta[0] == text)
                    return;
                meta = new string[] { text };
                set = syncs.ToArray();
            }
            // Off the download thread and outside any lock: a SYNCPROC may wait on the UI thread.
            for (int i = 0; i < set.Length; i++)
            {
                Tuple<BASSSync, SYNCPROC, IntPtr> sync = set[i];
                int handle = i + 1;
                if (sync.Item1 == BASSSync.BASS_SYNC_META)
                    ThreadPool.QueueUserWorkItem(delegate
                    {
                        if (!Freed)
                            sync.Item2(handle, Handle, 0, sync.Item3);
                    });
            }
        }

        private void Download()
        {
            byte[] block = new byte[4096];
            try
            {
                for (int n = ReadAudio(block, 0, block.Length); n > 0 && !Freed; n = ReadAudio(block, 0, block.Length))
                    Write(block, n);
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                // the connection broke or the stream was freed
            }
            lock (this)
            {
                ended = true;
                Monitor.PulseAll(this);
            }
            client.Close();
        }

        private void Write(byte[] data, int length)
        {
            lock (this)
            {
                for (int done = 0; done < length && !Freed; )
                {
                    if (count == buffer.Length)
                    {
                        Monitor.Wait(this);
                        continue;
                    }
                    int tail = (head + count) % buffer.Length;
                    int n = Math.Min(length - done, Math.Min(buffer.Length - count, buffer.Length - tail));
                    Array.Copy(data, done, buffer, tail, n);
                    count += n;
                    downloaded += n;
                    done += n;
                }
            }
        }

        protected override bool Move(int bytes)
        {
            byte[] samples;
            lock (this)
            {
                samples = new byte[Math.Min(bytes, count)];
                for (int done = 0; done < samples.Length; )
                {
                    int n = Math.Min(samples.Length - done, buffer.Length - head);
                    Array.Copy(buffer, head, samples, done, n);
                    head = (head + n) % buffer.Length;
                    done += n;
                }
                count -= samples.Length;
                played += samples.Length;
                Monitor.PulseAll(this);
                if (samples.Length == 0 && ended)
                    return false;
            }
            // The peak of the last 20 ms moved.
            int left = 0, right = 0;
            int start = Math.Max(0, samples.Length - BytesPerSecond / 50 / BlockAlign * BlockAlign);
            for (int i = start; i < samples.Length; i += BlockAlign)
            {
                left = Math.Max(left, Math.Abs((int)BitConverter.ToInt16(samples, i)));
                right = Math.Max(right, Math.Abs((int)BitConverter.ToInt16(samples, channels > 1 ? i + 2 : i)));
            }
            Level = left | right << 16;
            return true;
        }

        internal override void Free()
        {
            base.Free();
            lock (this)
                Monitor.PulseAll(this);
            try
            {
                client.Client.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // already closed, or the download ended and closed it
            }
            client.Close();
        }

        /// <summary>
        /// In file bytes: END is the content length, or the header and the buffer's size while that
        /// is unknown, or all that came once the download ended. WMA_BUFFER is -1: this is no WMA.
        /// </summary>
        internal long GetFilePosition(BASSStreamFilePosition mode)
        {
            lock (this)
            {
                switch (mode)
                {
                    case BASSStreamFilePosition.BASS_FILEPOS_CURRENT:
                        return headerLength + played;
                    case BASSStreamFilePosition.BASS_FILEPOS_DOWNLOAD:
                        return headerLength + downloaded;
                    case BASSStreamFilePosition.BASS_FILEPOS_END:
                        return headerLength + (ended ? downloaded : buffer.Length);
                    default:
                        return Bass.Error(BASSError.BASS_ERROR_NOTAVAIL, -1L);
                }
            }
        }

        internal string[] GetTags(BASSTag tags)
        {
            lock (this)
            {
                switch (tags)
                {
                    case BASSTag.BASS_TAG_ICY:
                        return icy ? headers : null;
                    case BASSTag.BASS_TAG_HTTP:
                        return icy ? null : headers;
                    case BASSTag.BASS_TAG_META:
                        return meta;
                    default:
                        return Bass.Error(BASSError.BASS_ERROR_NOTAVAIL, (string[])null);
                }
            }
        }

        /// <summary>
        /// Returns the sync's handle. Only metadata syncs fire here; a WMA sync never does, as this
        /// is no WMA.
        /// </summary>
        internal int SetSync(BASSSync type, SYNCPROC proc, IntPtr user)
        {
            lock (this)
            {
                syncs.Add(Tuple.Create(type, proc, user));
                return syncs.Count;
            }
        }
    }
}
