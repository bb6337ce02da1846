// Stand-in for the Unity engine: reads the few facts the stand-in needs from media files
// (image size, audio length, WebM duration). Not Unity's code.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Reads only header facts from media files, so clips, textures and videos get a length or size
    /// without any samples or pixels being decoded. PathFromUri turns a file URI into a path.
    /// LoadClip checks the first four bytes and sends the stream to the WAV or Ogg Vorbis reader.
    /// ImageSize reads PNG or JPEG dimensions. WebmLength walks EBML elements through ScanEbml and
    /// ReadVint. LoadClip returns null and WebmLength returns 0 when a read throws, instead of
    /// passing the exception on.
    /// </summary>
    internal static class MediaInfo
    {
        /// <summary>"file:////game/a", "file:///game/a" → "/game/a"; "file:///C:/a" → "C:/a"; other strings unchanged.</summary>
        internal static string PathFromUri(string uri)
        {
            if (string.IsNullOrEmpty(uri)) return uri;
            if (!uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return uri;
            string p = uri.Substring(5).TrimStart('/');
            if (p.Contains('%')) { var unescaped = Uri.UnescapeDataString(p); if (!File.Exists("/" + p) && !File.Exists(p)) p = unescaped; }
            return p.Length >= 2 && p[1] == ':' && char.IsLetter(p[0]) ? p : "/" + p;
        }

        /// <summary>A clip named after the file, or null when the file is neither WAV nor Ogg Vorbis or cannot be read.</summary>
        internal static AudioClip LoadClip(string path)
        {
            try
            {
                using var f = File.OpenRead(path);
                var head = new byte[4];
                if (f.ReadAtLeast(head, 4, false) < 4) return null;
                f.Position = 0;
                string magic = Encoding.ASCII.GetString(head);
                double? len = magic == "RIFF" ? WavLength(f) : magic == "OggS" ? OggLength(f) : null;
                // Unlike a clip that Unity loads, which holds decoded audio, this clip holds only
                // the file name and the length in seconds, so it has no sample data at all.
                return len == null ? null : new AudioClip { name = Path.GetFileNameWithoutExtension(path), length = (float)len.Value };
            }
            catch (Exception) { return null; }
        }

        // RIFF/WAVE: data chunk size / byte rate of the fmt chunk.
        static double? WavLength(Stream f)
        {
            var r = new BinaryReader(f);
            r.ReadBytes(8);
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "WAVE") return null;
            uint byteRate = 0;
            while (f.Position + 8 <= f.Length)
            {
                string id = Encoding.ASCII.GetString(r.ReadBytes(4));
                long size = r.ReadUInt32(), body = f.Position;
                if (id == "fmt " && size >= 12) { r.ReadBytes(8); byteRate = r.ReadUInt32(); }
                else if (id == "data")
                    return byteRate == 0 ? null : Math.Min(size, f.Length - body) / (double)byteRate;
                f.Position = body + size + (size & 1);
            }
            return null;
        }

        // Ogg Vorbis: sample rate from the identification header, samples from the last page's granule position.
        static double? OggLength(Stream f)
        {
            var first = new byte[Math.Min(f.Length, 4096)];
            f.ReadExactly(first);
            int id = IndexOf(first, "\u0001vorbis", 0);
            if (id < 0 || id + 16 > first.Length) return null;
            uint rate = BitConverter.ToUInt32(first, id + 12);
            if (rate == 0) return null;
            int tailLen = (int)Math.Min(f.Length, 65536);
            var tail = new byte[tailLen];
            f.Position = f.Length - tailLen;
            f.ReadExactly(tail);
            for (int i = tailLen - 14; i >= 0; i--)
                if (tail[i] == 'O' && tail[i + 1] == 'g' && tail[i + 2] == 'g' && tail[i + 3] == 'S')
                {
                    long granule = BitConverter.ToInt64(tail, i + 6);
                    if (granule >= 0) return granule / (double)rate;
                }
            return 0;
        }

        static int IndexOf(byte[] data, string ascii, int from)
        {
            var pat = Encoding.ASCII.GetBytes(ascii);
            for (int i = from; i + pat.Length <= data.Length; i++)
            {
                int k = 0;
                while (k < pat.Length && data[i + k] == pat[k]) k++;
                if (k == pat.Length) return i;
            }
            return -1;
        }

        /// <summary>Width and height from a PNG IHDR or a JPEG SOF segment.</summary>
        internal static bool ImageSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null) return false;
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G' && Encoding.ASCII.GetString(d, 12, 4) == "IHDR")
            {
                w = BigEndian(d, 16, 4); h = BigEndian(d, 20, 4);
                return w > 0 && h > 0;
            }
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
            int i = 2;
            while (i + 4 <= d.Length)
            {
                if (d[i] != 0xFF) return false;
                byte m = d[i + 1];
                if (m == 0xFF) { i++; continue; }
                if (m == 0x01 || (m >= 0xD0 && m <= 0xD9)) { i += 2; continue; }
                int segLen = BigEndian(d, i + 2, 2);
                bool sof = m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC;
                if (sof && i + 9 <= d.Length)
                {
                    h = BigEndian(d, i + 5, 2); w = BigEndian(d, i + 7, 2);
                    return w > 0 && h > 0;
                }
                i += 2 + segLen;
            }
            return false;
        }

        static int BigEndian(byte[] d, int at, int n) { int v = 0; for (int k = 0; k < n; k++) v = (v << 8) | d[at + k]; return v; }

        /// <summary>Seconds from a WebM/Matroska Segment Info: Duration (0x4489) × TimecodeScale (0x2AD7B1, default 1 ms) ; 0 if absent.</summary>
        internal static double WebmLength(string path)
        {
            try
            {
                if (string.IsNullOrEmpty(path) || !File.Exists(path)) return 0;
                byte[] d;
                using (var f = File.OpenRead(path)) { d = new byte[Math.Min(f.Length, 1 << 20)]; f.ReadExactly(d); }
                double duration = -1, scale = 1_000_000;
                if (d.Length < 4 || BigEndian(d, 0, 4) != 0x1A45DFA3) return 0;
                ScanEbml(d, 0, d.Length, ref duration, ref scale);
                return duration < 0 ? 0 : duration * scale / 1e9;
            }
            catch (Exception) { return 0; }
        }

        // Walks the elements in [pos, end), entering Segment and Info; returns true once the Info was read.
        static bool ScanEbml(byte[] d, int pos, int end, ref double duration, ref double scale)
        {
            while (pos < end)
            {
                if (!ReadVint(d, ref pos, end, true, out long id) || !ReadVint(d, ref pos, end, false, out long size)) return false;
                long bodyEnd = size < 0 ? end : Math.Min(end, pos + size);
                switch (id)
                {
                    case 0x18538067: // Segment
                    case 0x1549A966: // Info
                        if (ScanEbml(d, pos, (int)bodyEnd, ref duration, ref scale) || id == 0x1549A966) return true;
                        break;
                    case 0x2AD7B1: // TimecodeScale
                        scale = 0;
                        for (int k = 0; k < size && pos + k < end; k++) scale = scale * 256 + d[pos + k];
                        break;
                    case 0x4489: // Duration
                        if (size == 4) duration = BitConverter.Int32BitsToSingle(BigEndian(d, pos, 4));
                        else if (size == 8) duration = BitConverter.Int64BitsToDouble(((long)(uint)BigEndian(d, pos, 4) << 32) | (uint)BigEndian(d, pos + 4, 4));
                        break;
                    case 0x1F43B675: // Cluster: media data, no Info before it
                        return false;
                }
                pos = (int)bodyEnd;
            }
            return true;
        }

        // EBML variable-length integer; ids keep their marker bit, sizes drop it (all ones = unknown size → -1).
        static bool ReadVint(byte[] d, ref int pos, int end, bool keepMarker, out long value)
        {
            value = 0;
            if (pos >= end || d[pos] == 0) return false;
            int len = 1;
            while ((d[pos] & (0x80 >> (len - 1))) == 0) len++;
            if (pos + len > end) return false;
            long v = keepMarker ? d[pos] : d[pos] & (0xFF >> len);
            bool allOnes = v == (0xFF >> len);
            for (int k = 1; k < len; k++) { v = (v << 8) | d[pos + k]; allOnes &= d[pos + k] == 0xFF; }
            pos += len;
            value = !keepMarker && allOnes ? -1 : v;
            return true;
        }
    }
}
