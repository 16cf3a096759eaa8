// Stand-in for a NETAudio speaker, a device on the network.
// Usage: Speaker.exe NAME ADDRESS PORT
// It publishes "NAME<*>ADDRESS:PORT" as a _netaudio._tcp service with avahi-publish, withdrawn when
// it stops, and serves each client on ADDRESS:PORT+1 an ICY reply with a streaming 16-bit stereo
// PCM WAVE tone: a burst first, then real time; the left channel at 80 % and the right at 40 % of
// full scale; a StreamTitle that changes every few seconds. It prints each request's first line and
// User-Agent, and each client that goes. Enter, or the end of its input, stops it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Speaker
{
    internal static class Program
    {
        private const int Rate = 48000;
        private const int BytesPerSecond = Rate * 4;
        private const int MetaInt = 16000;
        private const int BurstSeconds = 2;
        private const int TitleSeconds = 3;

        private static void Main(string[] args)
        {
            int port = int.Parse(args[2]);
            TcpListener listener = new TcpListener(IPAddress.Parse(args[1]), port + 1);
            listener.Start();
            string name = args[0] + "<*>" + args[1] + ":" + port;
            Process publish = Process.Start(new ProcessStartInfo("avahi-publish", "-s \"" + name + "\" _netaudio._tcp " + port) { UseShellExecute = false });
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            Console.WriteLine("Speaker " + name + " streaming on port " + (port + 1));
            Console.ReadLine();
            publish.Kill();
        }

        /// <summary>
        /// The header of a 16-bit stereo PCM WAVE stream. RIFF and data sizes are unknown for a
        /// stream that does not end.
        /// </summary>
        internal static void WriteWaveHeader(BinaryWriter w)
        {
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(-1);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)2);
            w.Write(Rate);
            w.Write(BytesPerSecond);
            w.Write((short)4);
            w.Write((short)16);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(-1);
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                NetworkStream net = client.GetStream();
                StreamReader reader = new StreamReader(net, Encoding.ASCII);
                string request = reader.ReadLine(), agent = "", line;
                while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                {
                    if (line.StartsWith("User-Agent:", StringComparison.OrdinalIgnoreCase))
                        agent = line.Substring(11).Trim();
                }
                Console.WriteLine(request + " User-Agent: " + agent);
                byte[] reply = Encoding.ASCII.GetBytes("ICY 200 OK\r\nicy-name:NETAudio speaker\r\nicy-genre:Tone\r\nicy-metaint:" + MetaInt + "\r\n\r\n");
                net.Write(reply, 0, reply.Length);
                MemoryStream wave = new MemoryStream();
                BinaryWriter w = new BinaryWriter(wave);
                WriteWaveHeader(w);
                Stopwatch time = Stopwatch.StartNew();
                long frame = 0;
                int untilMeta = MetaInt;
                try
                {
                    while (true)
                    {
                        for (long due = (time.ElapsedMilliseconds + BurstSeconds * 1000) * Rate / 1000; frame < due; frame++)
                        {
                            double s = Math.Sin(2 * Math.PI * 440 * frame / Rate);
                            w.Write((short)(s * 0.8 * 32767));
                            w.Write((short)(s * 0.4 * 32767));
                        }
                        byte[] audio = wave.ToArray();
                        wave.SetLength(0);
                        for (int done = 0; done < audio.Length; )
                        {
                            int n = Math.Min(untilMeta, audio.Length - done);
                            net.Write(audio, done, n);
                            done += n;
                            untilMeta -= n;
                            if (untilMeta == 0)
                            {
                                byte[] meta = Encoding.ASCII.GetBytes("StreamTitle='NETAudio - Tone " + (time.ElapsedMilliseconds / 1000 / TitleSeconds + 1) + "';");
                                byte[] block = new byte[(meta.Length + 15) / 16 * 16 + 1];
                                block[0] = (byte)(block.Length / 16);
                                meta.CopyTo(block, 1);
                                net.Write(block, 0, block.Length);
                                untilMeta = MetaInt;
                            }
                        }
                        Thread.Sleep(20);
                    }
                }
                catch (IOException)
                {
                    Console.WriteLine("Client " + client.Client.RemoteEndPoint + " gone");
                }
            }
        }
    }
}
