/*
 * Browses the network by Zeroconf for "_netaudio._tcp" services and plays audio from a chosen
 * speaker through BASS. Each speaker appears by name in a visible list, while a hidden parallel
 * list keeps the full service name. Discovery queues item pairs in waitingAdd until a batch ends,
 * so both lists keep the same order and one selection index serves both. Choosing a speaker builds
 * a URL from the parsed address with the port plus one, replaces the stream, buffers it, reads its
 * tags and plays it. BASS callbacks reach controls through Invoke, and UI timers drive the status
 * text, LED blink and level meters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Net;
using System.IO;
using System.Windows.Forms;
using ZeroconfService;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Tags;
using Un4seen.Bass.AddOn.Wma;
namespace NETAudio
{
    public class NETAudioPlayer : System.Windows.Forms.Form
    {
        private Button button1;
        private TextBox textBox1;
        private StatusBar statusBar1;
        private ComboBox comboBoxURL;
        private TextBox textBoxArtist;
        private TextBox textBoxTitle;
        private TextBox textBoxAlbum;
        private TextBox textBoxComment;
        private TextBox textBoxGenre;
        private TextBox textBoxYear;
        private System.ComponentModel.IContainer components;
        private PictureBox activityIndicator;
        protected ListView servicesList;
		protected ListView servicesList_IPPort;
        private PictureBox pictureBox1;
        private Panel panel1;
        private Label SpeakerLabel;
        private Panel NETAudioPanel;
	    /// <summary>
	    /// Raises DidFindService and DidRemoveService once SearchForService has been called; the
	    /// refresh button stops it and restarts it.
	    /// </summary>
	    private NetServiceBrowser nsBrowser = new NetServiceBrowser();
	    /// <summary>
	    /// Built on selection and empty until a speaker is chosen; speakerSelected creates nothing
	    /// while it is empty.
	    /// </summary>
	    public string _url = string.Empty;		
		public int _lastSpeakerIndex;
		/// <summary>
		/// Name of the selected speaker; the removal handler compares a departing service's name
		/// prefix with it to turn the LED red.
		/// </summary>
		public string _lastSpeakerPlaying = string.Empty;
        private Label Status;
        private Timer StatusMessageTimer;
        private PictureBox ActivityLED;
        private Timer LEDTimer;
        private PictureBox InfoButton;
        private PictureBox RefreshButton;
        /// <summary>
        /// Pending list items are queued as pairs, name item then full-name item, while the browser
        /// reports moreComing. They are flushed two at a time, which keeps both lists aligned.
        /// </summary>
        private System.Collections.ArrayList waitingAdd = new System.Collections.ArrayList();
        /// <summary>
        /// Current BASS stream handle, 0 when there is none; it is freed before each new stream is
        /// created and polled by the level meter.
        /// </summary>
        private int _Stream = 0;
        /// <summary>
        /// The callback delegates are held in fields so the garbage collector cannot reclaim them
        /// while BASS still holds their native function pointers.
        /// </summary>
        private DOWNLOADPROC myStreamCreateURL;
        private TAG_INFO _tagInfo;
        private SYNCPROC mySync;  // buffering sync
        private RECORDPROC myRecProc;
        private int _wmaPlugIn;
        private int _aacPlugin;
        private int _byteswritten;
        /// <summary>
        /// Each recording callback copies its chunk to the start of this array, overwriting the
        /// previous chunk; only the running total in _byteswritten grows.
        /// </summary>
        private byte[] _recbuffer = new byte[1048510];
        /// <summary>
        /// Unmanaged ANSI copy of _myUserAgent. It is allocated in the constructor, handed to BASS
        /// as the net user agent in NetRadio_Load and freed in Dispose, so it must outlive BASS's
        /// use of it.
        /// </summary>
        [FixedAddressValueType]
        public IntPtr _myUserAgentPtr;
	    private string _myUserAgent="NETAUDIO-P";
        /// <summary>
        /// Meter segments for each channel; index 0 is the lowest bar (y 177) and index 9 the
        /// highest (y 141), 4 pixels apart.
        /// </summary>
        private Label[] _rightVolume = new Label[10];
        private Label[] _leftVolume = new Label[10];
        /// <summary>
        /// Toggled by clicking the status label; while it is false, the level timer switches itself
        /// off on its next tick.
        /// </summary>
        private bool AudioVolumeDisplay=true;
        public Timer VolumeLevelTimer;
        private Label rightlabel_1;
        private Label rightlabel_0;
        private Label rightlabel_2;
        private Label rightlabel_5;
        private Label rightlabel_4;
        private Label rightlabel_3;
        private Label rightlabel_8;
        private Label rightlabel_7;
        private Label rightlabel_6;
        private Label leftlabel_9;
        private Label leftlabel_8;
        private Label leftlabel_7;
        private Label leftlabel_6;
        private Label leftlabel_5;
        private Label leftlabel_4;
        private Label leftlabel_3;
        private Label leftlabel_2;
        private Label leftlabel_1;
        private Label leftlabel_0;
        private Timer NETAudioLogoTimer;
        private Label rightlabel_9;

        /// <summary>
        /// Used with Invoke so that code running on BASS callback threads updates controls on the
        /// UI thread.
        /// </summary>
        public delegate void UpdateMessageDelegate(string txt);
        public delegate void UpdateStatusDelegate(string txt);
        public delegate void UpdateTagDelegate();

        public NETAudioPlayer()
        {
            InitializeComponent();
            // The designer fields are gathered into arrays so the level timer can show segments by
            // index.
            _rightVolume[0] = rightlabel_0;
            _rightVolume[1] = rightlabel_1;
            _rightVolume[2] = rightlabel_2;
            _rightVolume[3] = rightlabel_3;
            _rightVolume[4] = rightlabel_4;
            _rightVolume[5] = rightlabel_5;
            _rightVolume[6] = rightlabel_6;
            _rightVolume[7] = rightlabel_7;
            _rightVolume[8] = rightlabel_8;
            _rightVolume[9] = rightlabel_9;
            _leftVolume[0] = leftlabel_0;
            _leftVolume[1] = leftlabel_1;
            _leftVolume[2] = leftlabel_2;
            _leftVolume[3] = leftlabel_3;
            _leftVolume[4] = leftlabel_4;
            _leftVolume[5] = leftlabel_5;
            _leftVolume[6] = leftlabel_6;
            _leftVolume[7] = leftlabel_7;
            _leftVolume[8] = leftlabel_8;
            _leftVolume[9] = leftlabel_9;
            // The form is handed to the browser as its invokeable object before the handlers are
            // attached; both handlers write to list views and labels directly.
            nsBrowser.InvokeableObject = this;
            nsBrowser.DidFindService += new NetServiceBrowser.ServiceFound(nsBrowser_DidFindService);
			nsBrowser.DidRemoveService += new NetServiceBrowser.ServiceRemoved(nsBrowser_DidRemoveService);

            _myUserAgentPtr = Marshal.StringToHGlobalAnsi(_myUserAgent);
        }

        private void nsBrowser_DidFindService(NetServiceBrowser browser, NetService service, bool moreComing)
        {
            service.StartMonitoring();
            string speakerName; // NetService Name is a string comprised of name,password,IP,PORT.(the string beginning with <*> is extracted from the full NetService Name property.)
            string ip; // net address
            int port;
            bool listed = TryParseServiceName(service.Name, out speakerName, out ip, out port);
            // A skipped service that ends a batch still lets the waiting ones through.
            if (!listed && (moreComing || waitingAdd.Count == 0))
            {
                return;
            }
            // Of this host's addresses, the last IPv4 one in the list is kept; a speaker
            // advertised at that address is not listed, so the player never shows its own machine.
            string thishost = null;
            IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
            // Get the IP address list of this host.
            IPAddress[] addr = ipEntry.AddressList;
            foreach (IPAddress a in addr)
            {
                if (a.AddressFamily.ToString() == "InterNetwork")
                {
                    thishost = a.ToString();
                }
            }
            // Check if the speaker is on this host, dont list it to itself
            listed = listed && thishost != ip;
            // Items are built when the service is listed, or when it ends a batch and the queue
            // must be flushed; an unlisted service that ends a batch builds items that are never
            // added.
            if (listed || !moreComing)
            {
                ListViewItem add = new ListViewItem(speakerName);
                ListViewItem ipadd = new ListViewItem(service.Name);
                add.Tag = service;
                ipadd.Tag = service;
                /* Put the new NetService on a list of waiting-to-be-added services,
                * Listen for further NetService messages and only try adding to the
                * list view once everything is available (moreComing == NO):*/

                if (moreComing)
                {
                    // The name item must go first and the full-name item second, matching the
                    // paired RemoveAt(0) calls in the flush loop.
                    waitingAdd.Add(add);
                    waitingAdd.Add(ipadd);
                }
                else
                {
                    // At the end of a batch, queued pairs go in first in arrival order and then
                    // the current service if it is listed, so every speaker has the same index in
                    // both lists; BeginUpdate and EndUpdate stop a redraw for each item.
                    servicesList.BeginUpdate();
					servicesList_IPPort.BeginUpdate();
                    while (waitingAdd.Count > 0)
                    {
                        servicesList.Items.Add((ListViewItem)waitingAdd[0]);
                        waitingAdd.RemoveAt(0);
						servicesList_IPPort.Items.Add((ListViewItem)waitingAdd[0]);
						waitingAdd.RemoveAt(0);
                    }
                    if (listed)
                    {
                        servicesList.Items.Add(add);
                        servicesList_IPPort.Items.Add(ipadd);
                    }
                    servicesList.EndUpdate();
					servicesList_IPPort.EndUpdate();
                }
            }
            // The hidden list's count decides the status; a non-empty list shows a message that
            // StatusMessageTimer clears after 2.5 s.
            if (servicesList_IPPort.Items.Count == 0)
            {
                Status.Text = "Searching for Speakers...";
            }
            else
            {
                Status.Text = "Speaker/s Added";
                StatusMessageTimer.Enabled = true;
            }
        }

        private void nsBrowser_DidRemoveService(NetServiceBrowser browser, NetService service, bool moreComing)
        {      
            // 1. Remove the service from the in memory list view.
            servicesList.BeginUpdate();
            // Items whose Tag is this same service object are dropped from both lists; this works
            // because each pair shared one service reference when it was added.
            foreach (ListViewItem item in servicesList.Items)
            {
                // The speaker part is everything before "<*>". If it equals the speaker last
                // selected, the LED turns red; this check repeats for every item scanned.
                int nameindex = service.Name.IndexOf("<*>");
                string speakerName = nameindex >= 0 ? service.Name.Remove(nameindex) : null;

                if (speakerName != null && _lastSpeakerPlaying == speakerName)
                {
                    ActivityLED.Image = Properties.Resources.led_red_10;
                }

                // You could certainly do this much more efficiently if you
                // wanted... this is just a simple example, not a shining example
                // of optimization. 
                if (item.Tag == service)
                {
                    servicesList.Items.Remove(item);
                }                
            }
            servicesList.EndUpdate();

			// 2. Remove the service from the in memory extended list view.
			servicesList_IPPort.BeginUpdate();
            foreach (ListViewItem item in servicesList_IPPort.Items)
            {
                // You could certainly do this much more efficiently if you
                // wanted... this is just a simple example, not a shining example
                // of optimization. 
				if (item.Tag == service)
                {
                    servicesList_IPPort.Items.Remove(item);
                }                
            }
			
			servicesList_IPPort.EndUpdate();
            // The service is disposed only after both views have dropped their items that refer to
            // it.
            service.Dispose();

            if (servicesList_IPPort.Items.Count == 0)
            {
                Status.Text = "Searching for Speakers...";
            }
            else
            {
                Status.Text = "Speaker/s Removed";
                StatusMessageTimer.Enabled = true;
            }

        }

        /// <summary>
        /// Splits a name of the form name&lt;*&gt;ip:port. For "Lounge&lt;*&gt;hostA:4000", the
        /// text after the marker is "hostA:4000" and the first colon splits it, giving speaker
        /// "Lounge", ip "hostA" and port 4000. A null name, a missing marker, a missing colon or a
        /// non-numeric port returns false with speaker and ip null and port 0.
        /// </summary>
        private static bool TryParseServiceName(string name, out string speaker, out string ip, out int port)
        {
            speaker = null;
            ip = null;
            port = 0;
            if (name == null)
                return false;
            int marker = name.IndexOf("<*>");
            if (marker < 0)
                return false;
            string ipPort = name.Substring(marker + 3); // keep the part after the <*> marker.
            int colon = ipPort.IndexOf(":");
            if (colon < 0 || !int.TryParse(ipPort.Substring(colon + 1), out port))
                return false;
            speaker = name.Substring(0, marker);
            ip = ipPort.Substring(0, colon);
            return true;
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // On a normal close, NetRadio_Closing has already called BASS_Free before this
                // frees the user agent copy.
                Marshal.FreeHGlobal(_myUserAgentPtr);
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NETAudioPlayer));
            this.button1 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.comboBoxURL = new System.Windows.Forms.ComboBox();
            this.textBoxArtist = new System.Windows.Forms.TextBox();
            this.textBoxTitle = new System.Windows.Forms.TextBox();
            this.textBoxAlbum = new System.Windows.Forms.TextBox();
            this.textBoxComment = new System.Windows.Forms.TextBox();
            this.textBoxGenre = new System.Windows.Forms.TextBox();
            this.textBoxYear = new System.Windows.Forms.TextBox();
            this.servicesList = new System.Windows.Forms.ListView();
            this.servicesList_IPPort = new System.Windows.Forms.ListView();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SpeakerLabel = new System.Windows.Forms.Label();
            this.Status = new System.Windows.Forms.Label();
            this.StatusMessageTimer = new System.Windows.Forms.Timer(this.components);
            this.LEDTimer = new System.Windows.Forms.Timer(this.components);
            this.VolumeLevelTimer = new System.Windows.Forms.Timer(this.components);
            this.RefreshButton = new System.Windows.Forms.PictureBox();
            this.InfoButton = new System.Windows.Forms.PictureBox();
            this.ActivityLED = new System.Windows.Forms.PictureBox();
            this.NETAudioPanel = new System.Windows.Forms.Panel();
            this.activityIndicator = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.rightlabel_0 = new System.Windows.Forms.Label();
            this.rightlabel_1 = new System.Windows.Forms.Label();
            this.rightlabel_2 = new System.Windows.Forms.Label();
            this.rightlabel_5 = new System.Windows.Forms.Label();
            this.rightlabel_4 = new System.Windows.Forms.Label();
            this.rightlabel_3 = new System.Windows.Forms.Label();
            this.rightlabel_8 = new System.Windows.Forms.Label();
            this.rightlabel_7 = new System.Windows.Forms.Label();
            this.rightlabel_6 = new System.Windows.Forms.Label();
            this.rightlabel_9 = new System.Windows.Forms.Label();
            this.leftlabel_9 = new System.Windows.Forms.Label();
            this.leftlabel_8 = new System.Windows.Forms.Label();
            this.leftlabel_7 = new System.Windows.Forms.Label();
            this.leftlabel_6 = new System.Windows.Forms.Label();
            this.leftlabel_5 = new System.Windows.Forms.Label();
            this.leftlabel_4 = new System.Windows.Forms.Label();
            this.leftlabel_3 = new System.Windows.Forms.Label();
            this.leftlabel_2 = new System.Windows.Forms.Label();
            this.leftlabel_1 = new System.Windows.Forms.Label();
            this.leftlabel_0 = new System.Windows.Forms.Label();
            this.NETAudioLogoTimer = new System.Windows.Forms.Timer(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RefreshButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.InfoButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActivityLED)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.activityIndicator)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.ForeColor = System.Drawing.Color.White;
            this.button1.Location = new System.Drawing.Point(222, 370);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(200, 21);
            this.button1.TabIndex = 1;
            this.button1.Text = "Connect";
            this.button1.Visible = false;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.textBox1.Location = new System.Drawing.Point(234, 413);
            this.textBox1.MaxLength = 2032767;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox1.Size = new System.Drawing.Size(175, 0);
            this.textBox1.TabIndex = 7;
            this.textBox1.WordWrap = false;
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 352);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(224, 22);
            this.statusBar1.TabIndex = 9;
            this.statusBar1.Visible = false;
            // 
            // comboBoxURL
            // 
            this.comboBoxURL.Items.AddRange(new object[] {
            "http://192.168.0.9:5385",
            "http://lounge-office.rautemusik.fm",
            "http://www.radioparadise.com/musiclinks/rp_128-9.m3u",
            "http://www.sky.fm/mp3/classical.pls",
            "http://www.sky.fm/mp3/the80s.pls",
            "http://somafm.com/secretagent.pls",
            "http://rautemusik.fm:14100",
            "http://64.236.34.97/stream/1006",
            "http://ogg.smgradio.com/vr160.ogg",
            "mms://a1149.l1305038288.c13050.g.lm.akamaistream.net/D/1149/13050/v0001/reflector:38288",
            "http://repc-1.adinjector.net/amtmsvc/gateway.asp?stationid=109&adformat=2"});
            this.comboBoxURL.Location = new System.Drawing.Point(17, 370);
            this.comboBoxURL.Name = "comboBoxURL";
            this.comboBoxURL.Size = new System.Drawing.Size(199, 21);
            this.comboBoxURL.TabIndex = 10;
            this.comboBoxURL.Visible = false;
            // 
            // textBoxArtist
            // 
            this.textBoxArtist.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxArtist.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxArtist.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxArtist.Location = new System.Drawing.Point(545, 26);
            this.textBoxArtist.Name = "textBoxArtist";
            this.textBoxArtist.Size = new System.Drawing.Size(0, 13);
            this.textBoxArtist.TabIndex = 11;
            this.textBoxArtist.Text = "Artist";
            this.textBoxArtist.Visible = false;
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxTitle.BackColor = System.Drawing.Color.Black;
            this.textBoxTitle.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxTitle.ForeColor = System.Drawing.Color.White;
            this.textBoxTitle.Location = new System.Drawing.Point(11, 433);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new System.Drawing.Size(0, 13);
            this.textBoxTitle.TabIndex = 12;
            this.textBoxTitle.Text = "Title";
            this.textBoxTitle.Visible = false;
            this.textBoxTitle.TextChanged += new System.EventHandler(this.textBoxTitle_TextChanged);
            // 
            // textBoxAlbum
            // 
            this.textBoxAlbum.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAlbum.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxAlbum.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxAlbum.Location = new System.Drawing.Point(545, 45);
            this.textBoxAlbum.Name = "textBoxAlbum";
            this.textBoxAlbum.Size = new System.Drawing.Size(0, 13);
            this.textBoxAlbum.TabIndex = 13;
            this.textBoxAlbum.Text = "Album";
            this.textBoxAlbum.Visible = false;
            // 
            // textBoxComment
            // 
            this.textBoxComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxComment.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxComment.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxComment.Location = new System.Drawing.Point(545, 64);
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.Size = new System.Drawing.Size(0, 13);
            this.textBoxComment.TabIndex = 14;
            this.textBoxComment.Text = "Comment";
            this.textBoxComment.Visible = false;
            // 
            // textBoxGenre
            // 
            this.textBoxGenre.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxGenre.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxGenre.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxGenre.Location = new System.Drawing.Point(545, 83);
            this.textBoxGenre.Name = "textBoxGenre";
            this.textBoxGenre.Size = new System.Drawing.Size(0, 13);
            this.textBoxGenre.TabIndex = 15;
            this.textBoxGenre.Text = "Genre";
            this.textBoxGenre.Visible = false;
            // 
            // textBoxYear
            // 
            this.textBoxYear.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxYear.BackColor = System.Drawing.SystemColors.Control;
            this.textBoxYear.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxYear.Location = new System.Drawing.Point(545, 102);
            this.textBoxYear.Name = "textBoxYear";
            this.textBoxYear.Size = new System.Drawing.Size(0, 13);
            this.textBoxYear.TabIndex = 16;
            this.textBoxYear.Text = "Year";
            this.textBoxYear.Visible = false;
            // 
            // servicesList
            // 
            this.servicesList.BackColor = System.Drawing.Color.Black;
            this.servicesList.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.servicesList.ForeColor = System.Drawing.Color.White;
            this.servicesList.FullRowSelect = true;
            this.servicesList.GridLines = true;
            this.servicesList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.servicesList.HideSelection = false;
            this.servicesList.LabelWrap = false;
            this.servicesList.Location = new System.Drawing.Point(12, 35);
            this.servicesList.MultiSelect = false;
            this.servicesList.Name = "servicesList";
            this.servicesList.ShowGroups = false;
            this.servicesList.Size = new System.Drawing.Size(200, 98);
            this.servicesList.TabIndex = 18;
            this.servicesList.UseCompatibleStateImageBehavior = false;
            this.servicesList.View = System.Windows.Forms.View.SmallIcon;
            this.servicesList.SelectedIndexChanged += new System.EventHandler(this.servicesList_SelectedIndexChanged);
            // 
            // servicesList_IPPort
            // 
            this.servicesList_IPPort.BackColor = System.Drawing.Color.Black;
            this.servicesList_IPPort.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Bold);
            this.servicesList_IPPort.ForeColor = System.Drawing.Color.White;
            this.servicesList_IPPort.FullRowSelect = true;
            this.servicesList_IPPort.GridLines = true;
            this.servicesList_IPPort.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.servicesList_IPPort.HideSelection = false;
            this.servicesList_IPPort.LabelWrap = false;
            this.servicesList_IPPort.Location = new System.Drawing.Point(18, 397);
            this.servicesList_IPPort.MultiSelect = false;
            this.servicesList_IPPort.Name = "servicesList_IPPort";
            this.servicesList_IPPort.ShowGroups = false;
            this.servicesList_IPPort.Size = new System.Drawing.Size(198, 21);
            this.servicesList_IPPort.TabIndex = 20;
            this.servicesList_IPPort.UseCompatibleStateImageBehavior = false;
            this.servicesList_IPPort.View = System.Windows.Forms.View.SmallIcon;
            this.servicesList_IPPort.Visible = false;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.Gray;
            this.panel1.Controls.Add(this.SpeakerLabel);
            this.panel1.Location = new System.Drawing.Point(12, 14);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(200, 23);
            this.panel1.TabIndex = 23;
            // 
            // SpeakerLabel
            // 
            this.SpeakerLabel.AutoSize = true;
            this.SpeakerLabel.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SpeakerLabel.ForeColor = System.Drawing.Color.White;
            this.SpeakerLabel.Location = new System.Drawing.Point(3, 3);
            this.SpeakerLabel.Name = "SpeakerLabel";
            this.SpeakerLabel.Size = new System.Drawing.Size(62, 15);
            this.SpeakerLabel.TabIndex = 24;
            this.SpeakerLabel.Text = "Speakers";
            // 
            // Status
            // 
            this.Status.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Status.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Status.ForeColor = System.Drawing.Color.YellowGreen;
            this.Status.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.Status.Location = new System.Drawing.Point(29, 149);
            this.Status.Name = "Status";
            this.Status.Size = new System.Drawing.Size(165, 18);
            this.Status.TabIndex = 25;
            this.Status.Text = "Searching for Speakers...";
            this.Status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.Status.Click += new System.EventHandler(this.Status_Click);
            // 
            // StatusMessageTimer
            // 
            this.StatusMessageTimer.Interval = 2500;
            this.StatusMessageTimer.Tick += new System.EventHandler(this.StatusMessageTimer_Tick);
            // 
            // LEDTimer
            // 
            this.LEDTimer.Enabled = true;
            this.LEDTimer.Interval = 1000;
            this.LEDTimer.Tick += new System.EventHandler(this.LEDTimer_Tick);
            // 
            // VolumeLevelTimer
            // 
            this.VolumeLevelTimer.Enabled = true;
            this.VolumeLevelTimer.Interval = 30;
            this.VolumeLevelTimer.Tick += new System.EventHandler(this.VolumeLevelTimer_Tick);
            // 
            // RefreshButton
            // 
            this.RefreshButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.RefreshButton.Image = ((System.Drawing.Image)(resources.GetObject("RefreshButton.Image")));
            this.RefreshButton.Location = new System.Drawing.Point(4, 345);
            this.RefreshButton.Name = "RefreshButton";
            this.RefreshButton.Size = new System.Drawing.Size(25, 25);
            this.RefreshButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.RefreshButton.TabIndex = 30;
            this.RefreshButton.TabStop = false;
            this.RefreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            // 
            // InfoButton
            // 
            this.InfoButton.Image = global::NETAudio.Properties.Resources.info;
            this.InfoButton.Location = new System.Drawing.Point(191, 345);
            this.InfoButton.Name = "InfoButton";
            this.InfoButton.Size = new System.Drawing.Size(25, 25);
            this.InfoButton.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.InfoButton.TabIndex = 28;
            this.InfoButton.TabStop = false;
            this.InfoButton.Click += new System.EventHandler(this.InfoButton_Click);
            // 
            // ActivityLED
            // 
            this.ActivityLED.BackColor = System.Drawing.Color.Transparent;
            this.ActivityLED.Image = global::NETAudio.Properties.Resources.led_red_10;
            this.ActivityLED.Location = new System.Drawing.Point(107, 254);
            this.ActivityLED.Name = "ActivityLED";
            this.ActivityLED.Size = new System.Drawing.Size(7, 7);
            this.ActivityLED.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.ActivityLED.TabIndex = 27;
            this.ActivityLED.TabStop = false;
            // 
            // NETAudioPanel
            // 
            this.NETAudioPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.NETAudioPanel.BackColor = System.Drawing.Color.Transparent;
            this.NETAudioPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("NETAudioPanel.BackgroundImage")));
            this.NETAudioPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.NETAudioPanel.Location = new System.Drawing.Point(67, 346);
            this.NETAudioPanel.Name = "NETAudioPanel";
            this.NETAudioPanel.Size = new System.Drawing.Size(90, 19);
            this.NETAudioPanel.TabIndex = 24;
            this.NETAudioPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.NETAudioPanel_Paint);
            // 
            // activityIndicator
            // 
            this.activityIndicator.BackColor = System.Drawing.Color.Transparent;
            this.activityIndicator.Image = ((System.Drawing.Image)(resources.GetObject("activityIndicator.Image")));
            this.activityIndicator.InitialImage = null;
            this.activityIndicator.Location = new System.Drawing.Point(29, 342);
            this.activityIndicator.Name = "activityIndicator";
            this.activityIndicator.Size = new System.Drawing.Size(32, 32);
            this.activityIndicator.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.activityIndicator.TabIndex = 21;
            this.activityIndicator.TabStop = false;
            this.activityIndicator.Visible = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::NETAudio.Properties.Resources.Speaker_250;
            this.pictureBox1.Location = new System.Drawing.Point(35, 181);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(150, 150);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 22;
            this.pictureBox1.TabStop = false;
            // 
            // rightlabel_0
            // 
            this.rightlabel_0.BackColor = System.Drawing.Color.Gray;
            this.rightlabel_0.Location = new System.Drawing.Point(200, 177);
            this.rightlabel_0.Name = "rightlabel_0";
            this.rightlabel_0.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_0.TabIndex = 31;
            this.rightlabel_0.Visible = false;
            // 
            // rightlabel_1
            // 
            this.rightlabel_1.BackColor = System.Drawing.Color.Gray;
            this.rightlabel_1.Location = new System.Drawing.Point(200, 173);
            this.rightlabel_1.Name = "rightlabel_1";
            this.rightlabel_1.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_1.TabIndex = 32;
            this.rightlabel_1.Visible = false;
            // 
            // rightlabel_2
            // 
            this.rightlabel_2.BackColor = System.Drawing.Color.Gray;
            this.rightlabel_2.Location = new System.Drawing.Point(200, 169);
            this.rightlabel_2.Name = "rightlabel_2";
            this.rightlabel_2.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_2.TabIndex = 33;
            this.rightlabel_2.Visible = false;
            // 
            // rightlabel_5
            // 
            this.rightlabel_5.BackColor = System.Drawing.Color.Silver;
            this.rightlabel_5.Location = new System.Drawing.Point(200, 157);
            this.rightlabel_5.Name = "rightlabel_5";
            this.rightlabel_5.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_5.TabIndex = 36;
            this.rightlabel_5.Visible = false;
            // 
            // rightlabel_4
            // 
            this.rightlabel_4.BackColor = System.Drawing.Color.Silver;
            this.rightlabel_4.Location = new System.Drawing.Point(200, 161);
            this.rightlabel_4.Name = "rightlabel_4";
            this.rightlabel_4.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_4.TabIndex = 35;
            this.rightlabel_4.Visible = false;
            // 
            // rightlabel_3
            // 
            this.rightlabel_3.BackColor = System.Drawing.Color.Silver;
            this.rightlabel_3.Location = new System.Drawing.Point(200, 165);
            this.rightlabel_3.Name = "rightlabel_3";
            this.rightlabel_3.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_3.TabIndex = 34;
            this.rightlabel_3.Visible = false;
            // 
            // rightlabel_8
            // 
            this.rightlabel_8.BackColor = System.Drawing.Color.White;
            this.rightlabel_8.Location = new System.Drawing.Point(200, 145);
            this.rightlabel_8.Name = "rightlabel_8";
            this.rightlabel_8.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_8.TabIndex = 39;
            this.rightlabel_8.Visible = false;
            // 
            // rightlabel_7
            // 
            this.rightlabel_7.BackColor = System.Drawing.Color.White;
            this.rightlabel_7.Location = new System.Drawing.Point(200, 149);
            this.rightlabel_7.Name = "rightlabel_7";
            this.rightlabel_7.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_7.TabIndex = 38;
            this.rightlabel_7.Visible = false;
            // 
            // rightlabel_6
            // 
            this.rightlabel_6.BackColor = System.Drawing.Color.Silver;
            this.rightlabel_6.Location = new System.Drawing.Point(200, 153);
            this.rightlabel_6.Name = "rightlabel_6";
            this.rightlabel_6.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_6.TabIndex = 37;
            this.rightlabel_6.Visible = false;
            // 
            // rightlabel_9
            // 
            this.rightlabel_9.AccessibleName = "";
            this.rightlabel_9.BackColor = System.Drawing.Color.White;
            this.rightlabel_9.Location = new System.Drawing.Point(200, 141);
            this.rightlabel_9.Name = "rightlabel_9";
            this.rightlabel_9.Size = new System.Drawing.Size(12, 3);
            this.rightlabel_9.TabIndex = 40;
            this.rightlabel_9.Visible = false;
            // 
            // leftlabel_9
            // 
            this.leftlabel_9.AccessibleName = "";
            this.leftlabel_9.BackColor = System.Drawing.Color.White;
            this.leftlabel_9.Location = new System.Drawing.Point(12, 141);
            this.leftlabel_9.Name = "leftlabel_9";
            this.leftlabel_9.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_9.TabIndex = 50;
            this.leftlabel_9.Visible = false;
            // 
            // leftlabel_8
            // 
            this.leftlabel_8.BackColor = System.Drawing.Color.White;
            this.leftlabel_8.Location = new System.Drawing.Point(12, 145);
            this.leftlabel_8.Name = "leftlabel_8";
            this.leftlabel_8.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_8.TabIndex = 49;
            this.leftlabel_8.Visible = false;
            // 
            // leftlabel_7
            // 
            this.leftlabel_7.BackColor = System.Drawing.Color.White;
            this.leftlabel_7.Location = new System.Drawing.Point(12, 149);
            this.leftlabel_7.Name = "leftlabel_7";
            this.leftlabel_7.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_7.TabIndex = 48;
            this.leftlabel_7.Visible = false;
            // 
            // leftlabel_6
            // 
            this.leftlabel_6.BackColor = System.Drawing.Color.Silver;
            this.leftlabel_6.Location = new System.Drawing.Point(12, 153);
            this.leftlabel_6.Name = "leftlabel_6";
            this.leftlabel_6.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_6.TabIndex = 47;
            this.leftlabel_6.Visible = false;
            // 
            // leftlabel_5
            // 
            this.leftlabel_5.BackColor = System.Drawing.Color.Silver;
            this.leftlabel_5.Location = new System.Drawing.Point(12, 157);
            this.leftlabel_5.Name = "leftlabel_5";
            this.leftlabel_5.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_5.TabIndex = 46;
            this.leftlabel_5.Visible = false;
            // 
            // leftlabel_4
            // 
            this.leftlabel_4.BackColor = System.Drawing.Color.Silver;
            this.leftlabel_4.Location = new System.Drawing.Point(12, 161);
            this.leftlabel_4.Name = "leftlabel_4";
            this.leftlabel_4.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_4.TabIndex = 45;
            this.leftlabel_4.Visible = false;
            // 
            // leftlabel_3
            // 
            this.leftlabel_3.BackColor = System.Drawing.Color.Silver;
            this.leftlabel_3.Location = new System.Drawing.Point(12, 165);
            this.leftlabel_3.Name = "leftlabel_3";
            this.leftlabel_3.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_3.TabIndex = 44;
            this.leftlabel_3.Visible = false;
            // 
            // leftlabel_2
            // 
            this.leftlabel_2.BackColor = System.Drawing.Color.Gray;
            this.leftlabel_2.Location = new System.Drawing.Point(12, 169);
            this.leftlabel_2.Name = "leftlabel_2";
            this.leftlabel_2.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_2.TabIndex = 43;
            this.leftlabel_2.Visible = false;
            // 
            // leftlabel_1
            // 
            this.leftlabel_1.BackColor = System.Drawing.Color.Gray;
            this.leftlabel_1.Location = new System.Drawing.Point(12, 173);
            this.leftlabel_1.Name = "leftlabel_1";
            this.leftlabel_1.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_1.TabIndex = 42;
            this.leftlabel_1.Visible = false;
            // 
            // leftlabel_0
            // 
            this.leftlabel_0.BackColor = System.Drawing.Color.Gray;
            this.leftlabel_0.Location = new System.Drawing.Point(12, 177);
            this.leftlabel_0.Name = "leftlabel_0";
            this.leftlabel_0.Size = new System.Drawing.Size(12, 3);
            this.leftlabel_0.TabIndex = 41;
            this.leftlabel_0.Visible = false;
            // 
            // NETAudioLogoTimer
            // 
            this.NETAudioLogoTimer.Enabled = true;
            this.NETAudioLogoTimer.Interval = 5000;
            this.NETAudioLogoTimer.Tick += new System.EventHandler(this.NETAudioLogoTimer_Tick);
            // 
            // NETAudioPlayer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(224, 374);
            this.Controls.Add(this.leftlabel_9);
            this.Controls.Add(this.leftlabel_8);
            this.Controls.Add(this.leftlabel_7);
            this.Controls.Add(this.leftlabel_6);
            this.Controls.Add(this.leftlabel_5);
            this.Controls.Add(this.leftlabel_4);
            this.Controls.Add(this.leftlabel_3);
            this.Controls.Add(this.leftlabel_2);
            this.Controls.Add(this.leftlabel_1);
            this.Controls.Add(this.leftlabel_0);
            this.Controls.Add(this.rightlabel_9);
            this.Controls.Add(this.rightlabel_8);
            this.Controls.Add(this.rightlabel_7);
            this.Controls.Add(this.rightlabel_6);
            this.Controls.Add(this.rightlabel_5);
            this.Controls.Add(this.rightlabel_4);
            this.Controls.Add(this.rightlabel_3);
            this.Controls.Add(this.rightlabel_2);
            this.Controls.Add(this.rightlabel_1);
            this.Controls.Add(this.rightlabel_0);
            this.Controls.Add(this.RefreshButton);
            this.Controls.Add(this.InfoButton);
            this.Controls.Add(this.ActivityLED);
            this.Controls.Add(this.Status);
            this.Controls.Add(this.NETAudioPanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.activityIndicator);
            this.Controls.Add(this.servicesList_IPPort);
            this.Controls.Add(this.textBoxYear);
            this.Controls.Add(this.textBoxGenre);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.textBoxAlbum);
            this.Controls.Add(this.textBoxTitle);
            this.Controls.Add(this.textBoxArtist);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.comboBoxURL);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.servicesList);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "NETAudioPlayer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NETAudio";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.NetRadio_Closing);
            this.Load += new System.EventHandler(this.NetRadio_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.RefreshButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.InfoButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActivityLED)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.activityIndicator)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() 
        {
            // Runs the player form on the STA thread until it closes.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new NETAudioPlayer());
        }

        /// <summary>
        /// Sets BASS up in a fixed order: version check, then user agent and net options before
        /// BASS_Init, then plugins and the WMA option after it, then the Zeroconf search. A version
        /// mismatch or a failed init only shows a message, and the search still starts.
        /// </summary>
        private void NetRadio_Load(object sender, System.EventArgs e)
        {
            // register email address and license-code you will get from BASS mailing list
            BassNet.Registration("registration@contoso.example", "BASS-REGISTRATION-KEY");

            // check the correct BASS was loaded
            if (Utils.HighWord(Bass.BASS_GetVersion()) != Bass.BASSVERSION)
            {
                MessageBox.Show(this, "Wrong Bass Version, contact the Contoso Helpdesk!");
            }

            //Good practice to tell BASS who we are
            Bass.BASS_SetConfigPtr(BASSConfig.BASS_CONFIG_NET_AGENT, _myUserAgentPtr);

            // no pre-buffering of net streams, process playlists
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_NET_PREBUF, 0);
            // Net prebuffering is off, which is why speakerSelected polls the buffer itself before
            // it starts playback; playlist processing lets BASS open playlist URLs.
            Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_NET_PLAYLIST, 1);

            // initialize BASS sound library
            if (Bass.BASS_Init(-1, 48000, BASSInit.BASS_DEVICE_DEFAULT, this.Handle))
            {
                // The plugin handles are kept for BASS_PluginFree on close; a failed load leaves
                // 0.
                _wmaPlugIn = Bass.BASS_PluginLoad("basswma.dll");
                _aacPlugin = Bass.BASS_PluginLoad("bass_aac.dll");            
                
                // disable WMA pre-buffering
                if (!Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_WMA_PREBUF, 0))
                {
                    Console.WriteLine("NETAudio Bass Error: " + Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode()));
                    this.Status.Text = "ERROR: " + Enum.GetName(typeof(BASSError), Bass.BASS_ErrorGetCode());
                }

                // The download callback is created only after BASS has initialised.
                myStreamCreateURL = new DOWNLOADPROC(MyDownloadProc);
            }
            else
            {
                MessageBox.Show(this, "Audio component error, contact the Contoso Helpdesk.");
            }

            // force full Garbish Collection
            GC.Collect();

            // specify the service of interest --
	        String serviceToSearch = "_netaudio._tcp";

	        // search out the network appliance service on all available domains.
            nsBrowser.SearchForService(serviceToSearch, "");
        }

        /// <summary>
        /// Releases both plugins and the BASS device while the form is closing.
        /// </summary>
        private void NetRadio_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Bass.BASS_PluginFree(_wmaPlugIn);
            Bass.BASS_Stop();
            Bass.BASS_Free();
            Bass.BASS_PluginFree(_aacPlugin);
        }
        #region speakerSelected
        /// <summary>
        /// Replaces the playing stream with one opened from _url. A plain URL stream is tried first
        /// and then a WMA stream; if both fail, it shows an error, turns the LED red and returns
        /// with _Stream at 0. On success it waits for buffering, logs the stream's tags, fills the
        /// tag boxes, sets metadata syncs, opens a paused recording stream and then plays both.
        /// </summary>
        private void speakerSelected()
        {

            // release the stream first
            Bass.BASS_StreamFree(_Stream);

            // clear text box:
            this.textBox1.Text = "";

            // update text box with current selected URL
            this.comboBoxURL.Text = _url;

            #region Create Stream using BASS_StreamCreateURL

            bool wma = false;
            // With no speaker chosen nothing is created, though the old stream has already been
            // freed above.
            if (_url != string.Empty)
            {
                textBox1.Text += "URL: " + _url + Environment.NewLine;

                // BASS_STREAM_STATUS: pass the download status (e.g. HTTP headers) to the download callback.
                _Stream = Bass.BASS_StreamCreateURL(_url, 0, BASSFlag.BASS_STREAM_STATUS, myStreamCreateURL, IntPtr.Zero);

                // A zero handle means the URL stream failed, so the same URL is tried as a WMA
                // stream.
                if (_Stream == 0)
                {
                    // try opening a WMA stream
                    _Stream = BassWma.BASS_WMA_StreamCreateFile(_url, 0, 0, BASSFlag.BASS_DEFAULT);
                    if (_Stream != 0)
                    {
                        wma = true;
                    }
                    else
                    {
                        this.Status.Text = "AUDIO STREAM ERROR";
                        this.ActivityLED.Image = Properties.Resources.led_red_10;
                        return;
                    }
                }                

                // _tagInfo is recreated for each stream; MetaSync updates it on later metadata
                // changes.
                _tagInfo = new TAG_INFO(_url);

                BASS_CHANNELINFO info = Bass.BASS_ChannelGetInfo(_Stream);

                // A URL stream can still turn out to be WMA, which switches buffering to the WMA
                // measure below.
                if (info.ctype == BASSChannelType.BASS_CTYPE_STREAM_WMA)
                {
                    wma = true;
                }

                this.ActivityLED.Image = Properties.Resources.led_amber_10;
                this.Status.Text = "BUFFERING";

                if (!wma)
                {
                    // prebuffer 75%...
                    while (true)
                    {
                        // Needed because net pre-buffering is set to 0 in NetRadio_Load. The loop
                        // runs on the UI thread, letting it paint and answer between polls, and
                        // returns only when the threshold is reached or -1 comes back.
                        long filelen = Bass.BASS_StreamGetFilePosition(_Stream, BASSStreamFilePosition.BASS_FILEPOS_END);
                        if (filelen == -1)
                            break;  // something's gone wrong!
                        // Percent of the file length that is downloaded but not yet played. For
                        // filelen 200000, download 180000 and current 20000: 160000 * 100 / 200000
                        // = 80, which is above 75, so the loop ends.
                        float progress = (Bass.BASS_StreamGetFilePosition(_Stream, BASSStreamFilePosition.BASS_FILEPOS_DOWNLOAD) - Bass.BASS_StreamGetFilePosition(_Stream, BASSStreamFilePosition.BASS_FILEPOS_CURRENT)) * 100.0f / filelen;
                        if (progress > 75)
                            break;
                        this.Status.Text = string.Format("BUFFERING {0}%", progress);
                        this.ActivityLED.Image = Properties.Resources.led_amber_10;
                        Application.DoEvents();
                    }
                }
                else
                {
                    // prebuffer 75%...
                    while (true)
                    {
                        // For WMA, BASS reports the buffer fill as a percentage, so the value is
                        // compared with 75 as it stands.
                        long progress = Bass.BASS_StreamGetFilePosition(_Stream, BASSStreamFilePosition.BASS_FILEPOS_WMA_BUFFER);
                        if (progress == -1 || progress > 75)
                            break;  // done, or something's gone wrong!
                        this.Status.Text = string.Format("BUFFERING {0}%", progress);
                        this.ActivityLED.Image = Properties.Resources.led_amber_10;
                        Application.DoEvents();
                    }
                }

                // ICY headers are read first and HTTP headers only when there are none; each line
                // is appended to the log box.
                string[] tags = Bass.BASS_ChannelGetTagsICY(_Stream);
                if (tags == null)
                {
                    // try http (internet radio or shoutcast)
                    tags = Bass.BASS_ChannelGetTagsHTTP(_Stream);
                }
                if (tags != null)
                {
                    foreach (string line in tags)
                    {
                        textBox1.Text += "ICY: " + line + Environment.NewLine;
                    }
                }

                // META tags take precedence; OGG comments are read only when there are no META
                // tags.
                tags = Bass.BASS_ChannelGetTagsMETA(_Stream);
                if (tags != null)
                {
                    // got Icecast/OGG tags
                    foreach (string line in tags)
                    {
                        textBox1.Text += "Meta: " + line + Environment.NewLine;
                    }
                }
                else
                {
                    tags = Bass.BASS_ChannelGetTagsOGG(_Stream);
                    if (tags != null)
                    {
                        // got OGG tags
                        foreach (string line in tags)
                        {
                            textBox1.Text += "Meta: " + line + Environment.NewLine;
                        }
                    }
                }

                if (BassTags.BASS_TAG_GetFromURL(_Stream, _tagInfo))
                {
                    textBoxAlbum.Text = _tagInfo.album;
                    textBoxArtist.Text = _tagInfo.artist;
                    textBoxTitle.Text = _tagInfo.title;
                    textBoxComment.Text = _tagInfo.comment;
                    textBoxGenre.Text = _tagInfo.genre;
                    textBoxYear.Text = _tagInfo.year;
                }
                // setup BASS metadata syncs
                mySync = new SYNCPROC(MetaSync);
                    // Both syncs call MetaSync, one for metadata changes and one for WMA stream
                    // changes.
                    Bass.BASS_ChannelSetSync(_Stream, BASSSync.BASS_SYNC_META, 0, mySync, IntPtr.Zero);
                    Bass.BASS_ChannelSetSync(_Stream, BASSSync.BASS_SYNC_WMA_CHANGE, 0, mySync, IntPtr.Zero); 
                #endregion Create Stream using BASS_StreamCreateURL

                int RecStream = 0;
                #region Create Recording Stream using BASS_RecordStart
                
                    // Recording starts paused at 48000 Hz stereo and is unpaused by the channel
                    // play below; RecStream stays 0 if the recording device fails to initialise.
                    if (Bass.BASS_RecordInit(-1)) // initialize sound card
                    {
                        // Reset so that MyRecording's 800000-byte limit counts from this stream.
                        _byteswritten = 0;
                        myRecProc = new RECORDPROC(MyRecording);
                        RecStream = Bass.BASS_RecordStart(48000, 2, BASSFlag.BASS_RECORD_PAUSE, myRecProc, IntPtr.Zero); // create a pause recording stream
                    }
                #endregion Create Start Recording Stream using BASS_RecordStart
                   
                #region Start Playback
                statusBar1.Text = "Playing...";
                this.ActivityLED.Image = Properties.Resources.led_green_10;
                this.Status.Text = "";
                // start playback
                Bass.BASS_ChannelPlay(_Stream, false);
                Bass.BASS_ChannelPlay(RecStream, false);
                #endregion Start Playback
            }
        }
        #endregion
        #region MyStreamProcs
        // Bass.BASS_RecordStart CallBack 
        private bool MyRecording(int handle, IntPtr buffer, int length, IntPtr user)
        {
            // Copy buffer only if the last recorded part is longer than 0 bytes
            if (length > 0 && buffer != IntPtr.Zero)
            {
                // Each chunk lands at offset 0 of _recbuffer, replacing the last. Returning false
                // tells BASS to stop recording once the total reaches 800000: after 799000 bytes,
                // a 2000-byte chunk makes 801000 and ends it. Empty or null chunks keep recording
                // going.
                Marshal.Copy(buffer, _recbuffer, 0, length);
                this._byteswritten += length;
                if (_byteswritten < 800000)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }
        // Bass.BASS_StreamCreateURL callback function 
        private void MyDownloadProc(IntPtr buffer, int length, IntPtr user)
        {
            // With BASS_STREAM_STATUS, a non-null buffer with length 0 holds status text such as
            // HTTP headers rather than data. It is read as an ANSI string and passed to the UI
            // thread with Invoke, because this callback runs on a BASS thread.
            if (buffer != IntPtr.Zero && length == 0)
            {
                string note = Marshal.PtrToStringAnsi(buffer);
                this.Invoke(new UpdateMessageDelegate(UpdateMessageDisplay), (note));
            }
        }
        // update stream metadata
        private void MetaSync(int handle, int channel, int data, IntPtr user)
        {
            // Runs on a BASS thread when a sync fires; the tag boxes are refreshed through Invoke
            // only when the new META tags changed _tagInfo.
            if (_tagInfo.UpdateFromMETA(Bass.BASS_ChannelGetTags(channel, BASSTag.BASS_TAG_META), false, true))
            {
                this.Invoke(new UpdateTagDelegate(UpdateTagDisplay));
            }
        }
        #endregion
        #region Update Displays
        /// <summary>
        /// Copies the six _tagInfo fields into the tag boxes; it is reached through Invoke from
        /// MetaSync.
        /// </summary>
        private void UpdateTagDisplay()
        {
            textBoxAlbum.Text = _tagInfo.album;
            textBoxArtist.Text = _tagInfo.artist;
            textBoxTitle.Text = _tagInfo.title;
            textBoxComment.Text = _tagInfo.comment;
            textBoxGenre.Text = _tagInfo.genre;
            textBoxYear.Text = _tagInfo.year;
        }
        private void UpdateStatusDisplay(string txt)
        {
            statusBar1.Text = txt;
        }
        /// <summary>
        /// Appends one "Tags:" line to the log box for each status message.
        /// </summary>
        private void UpdateMessageDisplay(string txt)
        {
            // add new message
            this.textBox1.Text = this.textBox1.Text + "Tags: " + txt + System.Environment.NewLine;
        }
        #endregion
        private void textBoxTitle_TextChanged(object sender, EventArgs e)
        {

        }
        #region Change of speaker in list view.
        private void servicesList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

            /* This event handler will be triggered when the user clicks 
             * on a speaker service. The address and port of the speaker
             * are taken from the extended list to build the stream URL.
             */

            // Get the speaker

            if (servicesList.SelectedIndices.Count > 0)
            {

                // The two lists are filled in step, so the same index in the hidden list gives the
                // full name with address and port.
                int selected_index = servicesList.SelectedIndices[0];

                if (selected_index >= 0)
                {

                    #region Dont have to do this, made a complete copy of the services list in another list view.  
                    string speakerName;
                    string ip; // net address
                    int theport;
                    // An unparseable name leaves the current stream playing and _url unchanged.
                    if (!TryParseServiceName(servicesList_IPPort.Items[selected_index].Text, out speakerName, out ip, out theport))
                    {
                        return;
                    }
                    // The stream is taken from one port above the advertised one: port 4000 in the
                    // service name becomes 4001 in the URL.
                    int portPlusOne = theport + 1;
                    string thishost = null;
                    IPHostEntry ipEntry = Dns.GetHostEntry(Dns.GetHostName());
                    IPAddress[] addr = ipEntry.AddressList;
                    foreach (IPAddress a in addr)
                    {
                        if (a.AddressFamily.ToString() == "InterNetwork")
                        {
                            thishost = a.ToString();
                        }
                    }
                    _url = "http://" + ip + ":" + System.Convert.ToString(portPlusOne);
                    comboBoxURL.Text = _url;
                    // Kept so that the removal handler can flag this speaker when it goes away.
                    _lastSpeakerPlaying = servicesList.Items[selected_index].Text;
                    _lastSpeakerIndex = selected_index;
                    #endregion
                    //stop previous stream stuff and start new

                    this.speakerSelected();
                }
            }

        }
        #endregion

        private void button1_Click(object sender, System.EventArgs e)
        {

        }

        #region Dispose of message - Connecting to Speaker.
        /// <summary>
        /// Runs once: it clears the temporary message and disables itself, and with nothing
        /// selected it leaves a prompt instead.
        /// </summary>
        private void StatusMessageTimer_Tick(object sender, EventArgs e)
        {
            this.Status.Text = "";
            this.StatusMessageTimer.Enabled = false;
            if (servicesList.SelectedIndices.Count == 0)
            {
                this.Status.Text = "Select a Speaker";
            }
        }
        #endregion

        #region Flash Activity LED.
        /// <summary>
        /// Toggles the LED's visibility every second, so whichever colour image is set blinks.
        /// </summary>
        private void LEDTimer_Tick(object sender, EventArgs e)
        {
            if (this.ActivityLED.Visible == false)
            {
                this.ActivityLED.Visible = true;
            }
            else
            {
                this.ActivityLED.Visible = false;
            }
        }
        #endregion

        #region Show About Box
        private void InfoButton_Click(object sender, EventArgs e)
        {
            // Shown modally, so the player's window waits until the dialog is closed.
            AboutBox aboutBox = new AboutBox();
            aboutBox.ShowDialog();
        }
        #endregion 

        #region Reload list of speakers.
        private void RefreshButton_Click(object sender, EventArgs e)
        {
            // The queue is cleared along with both lists so stale pending pairs cannot be flushed
            // into the new results; the browser is stopped before the search restarts.
            this.waitingAdd.Clear();
            servicesList_IPPort.Items.Clear();
            servicesList.Items.Clear();
            GC.Collect();
            // specify the service of interest --
            String serviceToSearch = "_netaudio._tcp";
            nsBrowser.Stop();
            // search out the network appliance service on all available domains.
            nsBrowser.SearchForService(serviceToSearch, "");
        }
        #endregion

        /// <summary>
        /// Runs every 30 ms. Each 16-bit word of the level is scaled to percent, then rounded to a
        /// count of lit segments, one for each 10%.
        /// </summary>
        private void VolumeLevelTimer_Tick(object sender, EventArgs e)
        {
            //If Volume meters are disabled, disable them and get out.
            if (AudioVolumeDisplay == false)
            {
                VolumeLevelTimer.Enabled = false;
                return;
            }

            // BASS packs both channels into one int; -1 (no stream or an error) and 0 (silence)
            // both hide every segment.
            int level = Bass.BASS_ChannelGetLevel(_Stream); //Get the current loudness of the playing stream.

            int d; //Declare int

            if ((level != -1) && (level != 0)) //Test if the stream is running and not silent
            {
                float RightPower = Utils.LowWord32(level); //Retrieve right level
                RightPower = (RightPower / 32767) * 100; //Percentage conversion
                float LeftPower = Utils.HighWord32(level); //Retrieve left level
                LeftPower = (LeftPower / 32767) * 100; //Percentage conversion

                // The _rightVolume count comes from the high word and the _leftVolume count from
                // the low word. A high word of 16384 gives 16384 / 32767 * 100 ≈ 50.0, so 5
                // segments; a low word of 9830 gives ≈ 30.0, so 3. Math.Round rounds halves to
                // even.
                int RightChannel = (int)Math.Round(LeftPower / 10); //One segment for each 10%, rounded before feeding them to the loop
                int LeftChannel = (int)Math.Round(RightPower / 10);

                //Very crude algorythm to transform values into a bargraph 

                if ((RightChannel >= 0) && (RightChannel <= 10))
                {
                    //When volume fills between 0 and 10 segments
                    for (d = 0; d < RightChannel; d++) //Turn on VU-meters as long as counter is lower than the value retrieved
                    {
                        // Indices below the count are shown and the rest hidden, so a count of 3
                        // shows 0 to 2 and hides 3 to 9.
                        _rightVolume[d].Visible = true;
                    }
                    for (d = RightChannel; d <= 9; d++) //Bring the remaining VU-meters down to zero
                    {
                        _rightVolume[d].Visible = false;
                    }
                }

                // A count outside 0 to 10 skips this block and leaves the meter as it was.
                if ((LeftChannel >= 0) && (LeftChannel <= 10)) //Repeat for the left channel.
                {
                    for (d = 0; d < LeftChannel; d++)
                    {
                        _leftVolume[d].Visible = true;
                    }
                    for (d = LeftChannel; d <= 9; d++) //Bring the remaining VU-meters down to zero
                    {
                        _leftVolume[d].Visible = false;
                    }
                }
            }
            else //If the value returned is -1 or the stream is silent bring everything down...
            {
                for (d = 0; d <= 9; d++)
                {
                    _rightVolume[d].Visible = false;
                    _leftVolume[d].Visible = false;
                }
            }
        }

        /// <summary>
        /// Clicking the status label toggles the meters; turning them off also stops the timer, so
        /// the segments stay hidden.
        /// </summary>
        private void Status_Click(object sender, EventArgs e)
        {
            //enable and disable audio visualization
            if (AudioVolumeDisplay == false)
            {
                //Enable Audio visualization
                AudioVolumeDisplay = true;
                VolumeLevelTimer.Enabled = true;
            }
            else
            {
                //Disable Audio visualization
                AudioVolumeDisplay = false;
                VolumeLevelTimer.Enabled = false;
                for (int d = 0; d <= 9; d++) //hide all 20 labels
                {
                    _rightVolume[d].Visible = false;
                    _leftVolume[d].Visible = false;
                }
            }
        }

        /// <summary>
        /// Fires once, 5 s after start, to hide the logo panel, then disables itself.
        /// </summary>
        private void NETAudioLogoTimer_Tick(object sender, EventArgs e)
        {
            this.NETAudioPanel.Visible = false;
            this.NETAudioLogoTimer.Enabled = false;
        }

        private void NETAudioPanel_Paint(object sender, PaintEventArgs e)
        {

        }
	}
}
