// Stand-in for ZeroconfService, the .NET wrapper of Apple's Bonjour, which no registry serves.
// It holds only the members NETAudioPlayer calls and hands the browsing to Avahi: SearchForService
// runs avahi-browse in its parsable mode and reads it for as long as the search lasts.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;

namespace ZeroconfService
{
    /// <summary>
    /// Reports each service instance of a type once, however many interfaces or protocols it is
    /// seen on, and its removal with the same NetService object that was found.
    /// </summary>
    public class NetServiceBrowser
    {
        public delegate void ServiceFound(NetServiceBrowser browser, NetService service, bool moreComing);
        public delegate void ServiceRemoved(NetServiceBrowser browser, NetService service, bool moreComing);

        public event ServiceFound DidFindService;
        public event ServiceRemoved DidRemoveService;

        /// <summary>
        /// When set, the events are raised through it, on its thread.
        /// </summary>
        public ISynchronizeInvoke InvokeableObject { get; set; }

        private Process browse;

        /// <summary>
        /// Starts a new search for the type; domain "" is the default domain.
        /// </summary>
        public void SearchForService(string type, string domain)
        {
            Stop();
            // avahi-browse ends when this end of the shell's input closes: at Stop, or when the
            // program exits in any way.
            string command = "avahi-browse --parsable --no-db-lookup " + (domain == "" ? "" : "--domain=" + domain + " ") + type;
            Process p = Process.Start(new ProcessStartInfo("sh", "-c '" + command + " & read x; kill $!'") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            browse = p;
            new Thread(() => Read(p)) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            Process p = browse;
            browse = null;
            if (p != null)
                p.StandardInput.Close();
        }

        // Lines read "+;interface;protocol;name;type;domain" for a new instance and "-;..." for
        // one that goes.
        private void Read(Process p)
        {
            Dictionary<string, NetService> found = new Dictionary<string, NetService>();
            try
            {
                string line;
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    string[] field = line.Split(';');
                    if (field.Length < 6)
                        continue;
                    string name = Unescape(field[3]);
                    NetService service;
                    found.TryGetValue(name, out service);
                    if (field[0] == "+")
                    {
                        if (service == null)
                        {
                            found[name] = service = new NetService(name);
                            Raise(p, service, true);
                        }
                        service.paths++;
                    }
                    else if (field[0] == "-" && service != null && --service.paths == 0)
                    {
                        found.Remove(name);
                        Raise(p, service, false);
                    }
                }
            }
            catch (InvalidOperationException)
            {
                // InvokeableObject is gone: nobody is left to tell.
                p.StandardInput.Close();
            }
            p.Dispose();
        }

        // Undoes avahi's escaping: "\046" is the character of decimal code 46, "\." is ".".
        private static string Unescape(string name)
        {
            return Regex.Replace(name, @"\\(\d{3}|.)", m => m.Value.Length == 4 ? ((char)int.Parse(m.Groups[1].Value)).ToString() : m.Groups[1].Value);
        }

        private void Raise(Process p, NetService service, bool added)
        {
            Action raise = delegate
            {
                // A search that was stopped reports nothing more.
                if (browse != p)
                    return;
                if (added && DidFindService != null)
                    DidFindService(this, service, false);
                else if (!added && DidRemoveService != null)
                    DidRemoveService(this, service, false);
            };
            ISynchronizeInvoke target = InvokeableObject;
            if (target != null && target.InvokeRequired)
                target.Invoke(raise, null);
            else
                raise();
        }
    }

    public class NetService : IDisposable
    {
        // How many interface and protocol pairs the instance is seen on now.
        internal int paths;

        internal NetService(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        /// <summary>
        /// Bonjour would watch the service's TXT record here; a speaker's name holds all that the
        /// player reads, so there is nothing to watch.
        /// </summary>
        public void StartMonitoring()
        {
        }

        public void Dispose()
        {
        }
    }
}
