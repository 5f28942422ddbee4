/*
 * Static helpers shared across the client. They pick a language variant of a string, clone
 * objects, parse integers leniently and convert device IDs between dashed text and a 10-byte
 * buffer. Others handle hex, ASCII, IP and dotted-address conversions. SetCultureInfo sets the
 * static Nation value that NationString reads later.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace XNetSocketClient {
    public class XNetUtility {
        /// <summary>
        /// Size of the buffer FromDevIDString writes: 2+1+1+2+2+2 bytes.
        /// </summary>
        public const int DEVID_LEN = 10;
        public static string Path_ProgramData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static string Path_XNetConfig = Path_ProgramData + @"\XINJE\XNet\config.ini";

        /// <summary>
        /// Two-letter code read by NationString and overwritten by SetCultureInfo.
        /// </summary>
        public static string Nation = "zh";
        public static string NationString(string str) {
            // "A_en:B" yields "A" when Nation is "zh" and "B" otherwise; text without the marker
            // is returned whole.
            var ipos = str.IndexOf("_en:");
            if (ipos == -1) return str;
            if (Nation == "zh") return str.Substring(0, ipos);
            else return str.Substring(ipos + 4);
        }
        public static void SetCultureInfo(string nation) {
            // Keeps the first two characters, so "en-US" stores "en"; a shorter string or an
            // unknown culture name throws.
            Nation = nation.Substring(0, 2);
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(nation);
        }
        #region helper
        /// <summary>
        /// This is a shallow copy, so reference elements are shared with the source.
        /// </summary>
        internal static T[] ArrayClone<T>(T[] arr) {
            var ret = new T[arr.Length];
            Array.Copy(arr, ret, arr.Length);
            return ret;
        }
        /// <summary>
        /// Deep-copies through a binary serialization round trip, so the whole object graph must be
        /// serializable.
        /// </summary>
        internal static T Clone<T>(T v1) {
            var stream = new MemoryStream();
            var serializer = new BinaryFormatter();
            try {
                serializer.Serialize(stream, v1);
                return (T)serializer.Deserialize(new MemoryStream(stream.ToArray()));
            } catch (SerializationException e) {
                throw e;
            }
        }
        internal static int Parse(string val) {
            int v;
            // The TryParse result is ignored, so null, empty, non-numeric or out-of-range text all
            // yield 0.
            int.TryParse(val, out v);
            return v;
        }

        internal static bool FromDevIDString(string devid, out byte[] buf) {
            buf = new byte[DEVID_LEN];
            // Dashes are dropped, so "123-045-006-1A2B-0007" and its undashed form both match; the
            // match is unanchored.
            devid = devid.Replace("-", "");
            var mth = Regex.Match(devid, @"(?<type>\d{3})(?<serial>\d{3})(?<model>\d{3})(?<days>[0-9a-fA-F]{4})(?<num>\d{4})");
            if (!mth.Success) return false;
            var spdays = mth.Groups["days"].Value;
            var days = (ushort)Convert.ToInt32(spdays, 16);
            var bw = new BufWriter(buf);
            bw.ToBigEndian();
            // Fields are written big-endian: type, serial, model, days read as hex, num, then a
            // zero pad. A serial or model above 255 makes byte.Parse throw.
            bw.Write(ushort.Parse(mth.Groups["type"].Value));
            bw.Write(byte.Parse(mth.Groups["serial"].Value));
            bw.Write(byte.Parse(mth.Groups["model"].Value));
            bw.Write(days);
            bw.Write(ushort.Parse(mth.Groups["num"].Value));
            bw.Write((ushort)0);
            return true;
        }

        public static Func<bool> CheckSerial_ComStart0;
        /// <summary>
        /// With is4gbox set, fields are read big-endian with serial before model; otherwise
        /// little-endian with model first. The last ushort is read but not printed. For example,
        /// big-endian 00 7B 2D 06 1A 2B 00 07 gives "123-045-006-1A2B-0007".
        /// </summary>
        public static bool ToDevIDString(bool is4gbox, byte[] buf, out string devid) {
            var br = new BufReader(buf);
            if (is4gbox) {
                br.ToBigEndian();
                var type = br.ReadUInt16();
                var serial = br.ReadByte();
                var model = br.ReadByte();
                var days = br.ReadUInt16();
                var num = br.ReadUInt16();
                var num1 = br.ReadUInt16();
                devid = string.Format("{0:D3}-{1:D3}-{2:D3}-{3:X4}-{4:D4}", type, serial, model, days, num);
            } else {
                br.ToSmallEndian();
                var type = br.ReadUInt16();
                var model = br.ReadByte();
                var serial = br.ReadByte();
                var days = br.ReadUInt16();
                var num = br.ReadUInt16();
                var num1 = br.ReadUInt16();
                devid = string.Format("{0:D3}-{1:D3}-{2:D3}-{3:X4}-{4:D4}", type, serial, model, days, num);
            }
            return true;
        }

        internal static void Parse_HexString(string str, out byte[] buf) {
            // Each pair of hex digits becomes one byte, so "0AFF" gives {0x0A, 0xFF}.
            if (str.Length % 2 != 0) throw new System.Exception("hex string length invalid");
            buf = new byte[str.Length / 2];
            var j = 0;
            for (var i = 0; i < str.Length; i += 2) {
                buf[j++] = (byte)Convert.ToInt32(str.Substring(i, 2), 16);
            }
        }
        internal static byte[] StringToBuf(string str, int bufsize) {
            var arr = Encoding.ASCII.GetBytes(str);
            // Zero-pads or truncates to exactly bufsize; Encoding.ASCII turns non-ASCII characters
            // into '?'.
            Array.Resize(ref arr, bufsize);
            return arr;
        }
        internal static string StringFromBuf(byte[] buf) {
            // Trims the zero padding that StringToBuf adds.
            return Encoding.ASCII.GetString(buf, 0, buf.Length).Trim('\0');
        }

        internal static string IPFromBuf(ArraySlice<Byte> buf) {
            return string.Format("{0}.{1}.{2}.{3}", buf[0], buf[1], buf[2], buf[3]);
        }
        internal static void IPToBuf(string ip, ArraySlice<Byte> buf) {
            // Null or empty becomes 0.0.0.0. At least four parts are needed, each from 0 to 255,
            // and any extra parts are ignored.
            ip = string.IsNullOrEmpty(ip) ? "0.0.0.0" : ip;
            var arr = ip.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            buf[0] = byte.Parse(arr[0]);
            buf[1] = byte.Parse(arr[1]);
            buf[2] = byte.Parse(arr[2]);
            buf[3] = byte.Parse(arr[3]);
        }

        internal static void Parse_DevAddr(string addr, out ushort netaddr, out ushort devaddr) {
            try {
                var arr = addr.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                netaddr = (ushort)((int.Parse(arr[0]) << 8) | int.Parse(arr[1]));
                devaddr = (ushort)((int.Parse(arr[2]) << 8) | int.Parse(arr[3]));
            } catch (Exception) {
                throw new Exception("invalid address:" + addr);
            }
        }
        #endregion helper
    }
}
