// The Tags and WMA add-ons of the BASS stand-in.
//
// BASS_TAG_GetFromURL maps a stream's tags onto TAG_INFO:
//   icy-name -> album, icy-genre -> genre, icy-url -> comment (from the ICY or HTTP tags);
//   StreamTitle='Artist - Title' -> artist and title, a StreamTitle without " - " -> title
//   (from the META tags). Nothing gives the year.
using System.Text.RegularExpressions;

namespace Un4seen.Bass.AddOn.Tags
{
    public class TAG_INFO
    {
        public string filename;
        public string title = "";
        public string artist = "";
        public string album = "";
        public string year = "";
        public string comment = "";
        public string genre = "";

        public TAG_INFO(string filename)
        {
            this.filename = filename;
        }

        /// <summary>
        /// Takes artist and title from the StreamTitle in the META tags; says whether either
        /// changed. The tags arrive as text already, so utf8 and multiple change nothing here.
        /// </summary>
        public bool UpdateFromMETA(string[] meta, bool utf8, bool multiple)
        {
            Match streamTitle = Regex.Match(meta == null ? "" : string.Join("", meta), "StreamTitle='(.*?)';");
            if (!streamTitle.Success)
                return false;
            string text = streamTitle.Groups[1].Value;
            int dash = text.IndexOf(" - ");
            string newArtist = dash < 0 ? "" : text.Substring(0, dash);
            string newTitle = dash < 0 ? text : text.Substring(dash + 3);
            bool changed = newArtist != artist || newTitle != title;
            artist = newArtist;
            title = newTitle;
            return changed;
        }

        internal bool UpdateFromHeader(string line)
        {
            int colon = line.IndexOf(':');
            string value = line.Substring(colon + 1).Trim();
            switch (colon < 0 ? "" : line.Substring(0, colon).Trim().ToLowerInvariant())
            {
                case "icy-name":
                    album = value;
                    return true;
                case "icy-genre":
                    genre = value;
                    return true;
                case "icy-url":
                    comment = value;
                    return true;
                default:
                    return false;
            }
        }
    }

    public static class BassTags
    {
        /// <summary>
        /// Fills tags from the stream's ICY, HTTP and META tags; says whether any was found.
        /// </summary>
        public static bool BASS_TAG_GetFromURL(int stream, TAG_INFO tags)
        {
            bool found = false;
            foreach (BASSTag kind in new[] { BASSTag.BASS_TAG_ICY, BASSTag.BASS_TAG_HTTP })
                foreach (string line in Bass.BASS_ChannelGetTags(stream, kind) ?? new string[0])
                    found |= tags.UpdateFromHeader(line);
            return tags.UpdateFromMETA(Bass.BASS_ChannelGetTags(stream, BASSTag.BASS_TAG_META), false, true) | found;
        }
    }
}

namespace Un4seen.Bass.AddOn.Wma
{
    public static class BassWma
    {
        /// <summary>
        /// WMA cannot be decoded on this machine: no stream, and BASS_ERROR_NOTAVAIL.
        /// </summary>
        public static int BASS_WMA_StreamCreateFile(string file, long offset, long length, BASSFlag flags)
        {
            return Bass.Error(BASSError.BASS_ERROR_NOTAVAIL, 0);
        }
    }
}
