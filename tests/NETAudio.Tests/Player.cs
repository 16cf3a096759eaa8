using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NETAudio;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NETAudio.Tests
{
    /// <summary>
    /// Runs the player's Main on a UI thread of its own and reaches the window's controls by name.
    /// Disposing closes the window, as a user does.
    /// </summary>
    internal sealed class Player : IDisposable
    {
        public readonly NETAudioPlayer Form;
        private readonly Thread ui;

        public Player()
        {
            MethodInfo main = typeof(NETAudioPlayer).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            ui = new Thread(() => main.Invoke(null, null));
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            for (int i = 0; Form == null; i++)
            {
                Assert.True(i < 100, "the main window did not open");
                Thread.Sleep(100);
                Form = Application.OpenForms.OfType<NETAudioPlayer>().FirstOrDefault(f => f.IsHandleCreated);
            }
        }

        public T Ui<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public void Ui(Action act)
        {
            Form.Invoke(act);
        }

        public T Get<T>(string name) where T : Control
        {
            return (T)Form.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// Raises the control's own Click, on the UI thread.
        /// </summary>
        public void Click(string name)
        {
            Ui(() => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Get<Control>(name), new object[] { EventArgs.Empty }));
        }

        public void WaitForSpeakers(int count, string what)
        {
            WaitFor(() => Get<ListView>("servicesList").Items.Count == count, what);
        }

        /// <summary>
        /// Selects the first speaker in the list, as a user's click does.
        /// </summary>
        public void SelectFirst()
        {
            Ui(() => Get<ListView>("servicesList").Items[0].Selected = true);
        }

        public string[] Items(string list)
        {
            return Ui(() => Get<ListView>(list).Items.Cast<ListViewItem>().Select(item => item.Text).ToArray());
        }

        public string Text(string control)
        {
            return Ui(() => Get<Control>(control).Text);
        }

        public Color Led()
        {
            return Ui(() => ((Bitmap)Get<PictureBox>("ActivityLED").Image).GetPixel(0, 0));
        }

        /// <summary>
        /// How many bars of one meter ("left" or "right") are lit.
        /// </summary>
        public int Bars(string side)
        {
            return Ui(() => Enumerable.Range(0, 10).Count(i => Get<Label>(side + "label_" + i).Visible));
        }

        public void WaitFor(Func<bool> condition, string what, int seconds = 10)
        {
            for (int i = 0; !Ui(condition); i++)
            {
                Assert.True(i < seconds * 10, "timed out waiting for " + what);
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            Ui(() => Form.Close());
            Assert.True(ui.Join(10000), "the program did not end");
        }
    }

    /// <summary>
    /// A process whose output lines are kept; avahi-publish for a bare service name, or the speaker
    /// stand-in.
    /// </summary>
    internal sealed class Publisher : IDisposable
    {
        private readonly Process process;
        private readonly List<string> output = new List<string>();
        private readonly string port;
        private readonly int grace;

        private Publisher(string file, string args, string port, int grace)
        {
            this.port = port;
            this.grace = grace;
            process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            process.OutputDataReceived += (sender, e) =>
            {
                lock (output)
                    output.Add(e.Data);
            };
            process.BeginOutputReadLine();
        }

        public static Publisher Service(string name, int port)
        {
            return new Publisher("avahi-publish", "-s \"" + name + "\" _netaudio._tcp " + port, name.Substring(name.LastIndexOf(':') + 1), 0);
        }

        public static Publisher Speaker(string name, int port)
        {
            return new Publisher("mono", Path.Combine(Path.GetDirectoryName(typeof(Publisher).Assembly.Location), "Speaker.exe") + " " + name + " 127.0.0.2 " + port, port.ToString(), 5000);
        }

        public bool Printed(string text)
        {
            lock (output)
                return output.Any(line => line != null && line.Contains(text));
        }

        /// <summary>
        /// The speaker stops at the end of its input; a bare publisher is killed.
        /// </summary>
        public void Dispose()
        {
            process.StandardInput.Close();
            if (!process.WaitForExit(grace))
                process.Kill();
            process.WaitForExit();
            // Avahi shows a withdrawn name for about a second more; the next test must not see it.
            for (int i = 0; i < 50 && Browse().Contains("\\058" + port + ";"); i++)
                Thread.Sleep(100);
        }

        private static string Browse()
        {
            using (Process browse = Process.Start(new ProcessStartInfo("avahi-browse", "-p -t -k _netaudio._tcp") { UseShellExecute = false, RedirectStandardOutput = true }))
                return browse.StandardOutput.ReadToEnd();
        }
    }
}
