using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace NETAudio.Tests
{
    /// <summary>
    /// Each test drives the player as Main builds it; speakers are published on loopback through
    /// Avahi.
    /// </summary>
    public class PlayerTests
    {
        /// <summary>
        /// The test compares these with the top-left pixel of the ActivityLED image, so they must
        /// match the painted colours exactly, alpha 255 included.
        /// </summary>
        private static readonly Color Red = Color.FromArgb(255, 0, 0);
        private static readonly Color Green = Color.FromArgb(0, 200, 0);

        [Fact]
        public void StartSearchesWithBassReadyAndHidesTheLogo()
        {
            using (Player player = new Player())
            {
                // An "Audio component error" or "Wrong Bass Version" box would be a second form.
                Assert.Equal(1, player.Ui(() => Application.OpenForms.Count));
                // This is read as soon as the window opens, before any speaker is published. The
                // logo panel hides later, so the test waits for it.
                Assert.Equal("Searching for Speakers...", player.Text("Status"));
                player.WaitFor(() => !player.Get<Panel>("NETAudioPanel").Visible, "the logo panel to hide");
            }
        }

        [Fact]
        public void InfoButtonOpensTheAboutBox()
        {
            using (Player player = new Player())
            {
                // The click is posted with BeginInvoke, so this thread is not held by the handler
                // while the About box is open. WaitFor's own Invoke calls still get through.
                player.Form.BeginInvoke((Action)(() => player.Click("InfoButton")));
                player.WaitFor(() => Application.OpenForms.OfType<AboutBox>().Any(form => form.Visible), "the About box");
                // The About box is closed first, so the main window is the form that
                // Player.Dispose closes.
                player.Ui(() => Application.OpenForms.OfType<AboutBox>().First().Close());
            }
        }

        [Fact]
        public void SpeakersAreListedByNameAndNamesToSkipAreNot()
        {
            // This host's IPv4 address as the player computes it: the last in its host entry.
            string thishost = Dns.GetHostEntry(Dns.GetHostName()).AddressList.LastOrDefault(a => a.AddressFamily.ToString() == "InterNetwork")?.ToString();
            // The first three names must be skipped: one has no "<*>" marker, one has a port that
            // is not a number, and one has this host's own address. If thishost is null, using
            // takes the null and that case is simply not published.
            using (Player player = new Player())
            using (Publisher.Service("NoMarker127.0.0.2:47001", 47001))
            using (Publisher.Service("BadPort<*>127.0.0.2:port", 47002))
            using (thishost == null ? null : Publisher.Service("ThisHost<*>" + thishost + ":47003", 47003))
            using (Publisher.Service("Den<*>127.0.0.2:47010", 47010))
            {
                player.WaitForSpeakers(1, "the first speaker");
                using (Publisher.Service("Kitchen<*>127.0.0.2:47020", 47020))
                {
                    player.WaitForSpeakers(2, "the second speaker");
                    Assert.Equal("Speaker/s Added", player.Text("Status"));
                    // The sleep gives a late skipped name time to appear, so the exact two-item
                    // lists below also show that none was added.
                    Thread.Sleep(1000);
                    // servicesList shows the part before "<*>", and servicesList_IPPort keeps the
                    // whole published name, in the same order.
                    Assert.Equal(new[] { "Den", "Kitchen" }, player.Items("servicesList"));
                    Assert.Equal(new[] { "Den<*>127.0.0.2:47010", "Kitchen<*>127.0.0.2:47020" }, player.Items("servicesList_IPPort"));
                    // The status moves on from "Speaker/s Added" to this prompt later, so the test
                    // waits for it.
                    player.WaitFor(() => player.Get<Label>("Status").Text == "Select a Speaker", "the prompt to select");
                }
            }
        }

        [Fact]
        public void SpeakersThatGoLeaveBothLists()
        {
            using (Player player = new Player())
            using (Publisher kitchen = Publisher.Service("Kitchen<*>127.0.0.2:47030", 47030))
            {
                // Den is withdrawn as soon as both speakers are seen. Its Dispose also waits for
                // Avahi to stop listing port 47040.
                using (Publisher.Service("Den<*>127.0.0.2:47040", 47040))
                    player.WaitForSpeakers(2, "both speakers");
                player.WaitForSpeakers(1, "the speaker to go");
                Assert.Equal("Speaker/s Removed", player.Text("Status"));
                Assert.Equal(new[] { "Kitchen" }, player.Items("servicesList"));
                Assert.Equal(new[] { "Kitchen<*>127.0.0.2:47030" }, player.Items("servicesList_IPPort"));
                // Kitchen goes while the player runs, so the lists empty and the status falls back
                // to searching.
                kitchen.Dispose();
                player.WaitFor(() => player.Get<ListView>("servicesList_IPPort").Items.Count == 0, "the last speaker to go");
                Assert.Empty(player.Items("servicesList"));
                Assert.Equal("Searching for Speakers...", player.Text("Status"));
            }
        }

        [Fact]
        public void RefreshClearsTheListsAndFindsTheSpeakersAgain()
        {
            using (Player player = new Player())
            using (Publisher.Service("Den<*>127.0.0.2:47050", 47050))
            {
                player.WaitForSpeakers(1, "the speaker");
                // Click runs through Invoke, so the lists are read after the refresh handler
                // returns and before the speaker is found again.
                player.Click("RefreshButton");
                Assert.Empty(player.Items("servicesList"));
                Assert.Empty(player.Items("servicesList_IPPort"));
                player.WaitForSpeakers(1, "the speaker to come back");
                Assert.Equal(new[] { "Den<*>127.0.0.2:47050" }, player.Items("servicesList_IPPort"));
            }
        }

        [Fact]
        public void SelectingASpeakerPlaysItWithTagsAndMeters()
        {
            using (Publisher speaker = Publisher.Speaker("Den", 47060))
            {
                using (Player player = new Player())
                {
                    player.WaitForSpeakers(1, "the speaker");
                    player.SelectFirst();
                    // Nothing is waited for after SelectFirst, so connecting and reading the tags
                    // must be done by the time the selection handler returns.
                    Assert.Equal("http://127.0.0.2:47061", player.Text("comboBoxURL"));
                    string text = player.Text("textBox1");
                    Assert.Contains("URL: http://127.0.0.2:47061", text);
                    Assert.Contains("Tags: ICY 200 OK", text);
                    Assert.Contains("ICY: icy-name:NETAudio speaker", text);
                    Assert.Equal("Tone 1", player.Text("textBoxTitle"));
                    Assert.Equal("NETAudio", player.Text("textBoxArtist"));
                    Assert.Equal(Green, player.Led());
                    // Printed searches the speaker's kept output lines, and this line shows that
                    // the request came from the player.
                    Assert.True(speaker.Printed("User-Agent: NETAUDIO-P"));

                    // The tone's left channel is twice as loud as its right.
                    player.WaitFor(() => player.Bars("left") == 8 && player.Bars("right") == 4, "the meters");
                    // One click on Status turns the meters off, so no bar is lit after 200 ms. A
                    // second click brings them back.
                    player.Click("Status");
                    Thread.Sleep(200);
                    Assert.Equal(0, player.Bars("left") + player.Bars("right"));
                    player.Click("Status");
                    player.WaitFor(() => player.Bars("left") == 8 && player.Bars("right") == 4, "the meters to come back");

                    player.WaitFor(() => player.Get<TextBox>("textBoxTitle").Text == "Tone 2", "the next title");
                }
                // Closing the player must end its stream; the test polls for up to 5 s for the
                // speaker to print "gone".
                for (int i = 0; i < 50 && !speaker.Printed("gone"); i++)
                    Thread.Sleep(100);
                Assert.True(speaker.Printed("gone"), "closing the player ends its stream");
            }
        }

        [Fact]
        public void ASpeakerWithNoStreamGivesAnError()
        {
            // Only a name is published for Mute, and nothing in the test serves its stream, so
            // selecting it must end in the error status and a red LED.
            using (Player player = new Player())
            using (Publisher.Service("Mute<*>127.0.0.2:47070", 47070))
            {
                player.WaitForSpeakers(1, "the speaker");
                player.SelectFirst();
                Assert.Equal("AUDIO STREAM ERROR", player.Text("Status"));
                Assert.Equal(Red, player.Led());
            }
        }

        [Fact]
        public void AStreamThatStallsWhileBufferingLeavesTheWindowAnswering()
        {
            // This listener stands in for the stream port, one above the published 47090, so the
            // test sends the data by hand.
            TcpListener server = new TcpListener(IPAddress.Parse("127.0.0.2"), 47091);
            server.Start();
            using (Player player = new Player())
            using (Publisher.Service("Slow<*>127.0.0.2:47090", 47090))
            {
                player.WaitForSpeakers(1, "the speaker");
                // The selection is posted rather than invoked, so this thread stays free to accept
                // the connection while the handler still runs.
                player.Form.BeginInvoke((Action)(() => player.Get<ListView>("servicesList").Items[0].Selected = true));
                for (int i = 0; !server.Pending(); i++)
                {
                    Assert.True(i < 100, "the player did not connect");
                    Thread.Sleep(100);
                }
                using (TcpClient client = server.AcceptTcpClient())
                {
                    // A WAVE stream of unknown length that sends 25 ms of sound and then nothing.
                    BinaryWriter w = new BinaryWriter(client.GetStream());
                    // The blank line after the status line ends the ICY header block before the
                    // WAVE data.
                    w.Write(Encoding.ASCII.GetBytes("ICY 200 OK\r\n\r\n"));
                    global::Speaker.Program.WriteWaveHeader(w);
                    w.Write(new byte[4800]);
                    // The read is posted and waited on with a timeout, so a blocked UI thread
                    // fails the assertion instead of hanging the test.
                    IAsyncResult status = player.Form.BeginInvoke((Func<string>)(() => player.Get<Label>("Status").Text));
                    Assert.True(status.AsyncWaitHandle.WaitOne(5000), "the window froze while buffering");
                    Assert.StartsWith("BUFFERING ", (string)player.Form.EndInvoke(status));
                }
                // Disposing the client closes the stream, and the player then plays what it
                // buffered, turning the LED green.
                player.WaitFor(() => player.Led() == Green, "the stream to play once its sender closes");
                server.Stop();
            }
        }

        [Fact]
        public void ThePlayingSpeakerLeavingTurnsTheLedRed()
        {
            using (Player player = new Player())
            {
                // The speaker lives in an inner using, so it leaves while the player keeps
                // running.
                using (Publisher.Speaker("Den", 47080))
                {
                    player.WaitForSpeakers(1, "the speaker");
                    player.SelectFirst();
                    Assert.Equal(Green, player.Led());
                }
                // Disposing the speaker closes its input. It gets a 5 s grace to stop before it is
                // killed, and then the test waits for Avahi to drop the name.
                player.WaitForSpeakers(0, "the speaker to go");
                Assert.Equal(Red, player.Led());
            }
        }
    }
}
