using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MW3
{
    /// <summary>
    /// A device memory image.
    /// </summary>
    public class Data
    {
        private readonly byte[] bytes;

        public Data(byte[] bytes) { this.bytes = bytes; }

        public int Length { get { return bytes.Length; } }

        public byte this[int i] { get { return bytes[i]; } }
    }

    /// <summary>
    /// The text form of a memory image in a backup file: every byte as two hex digits, separated
    /// by spaces and line breaks ("FF 00 1E ...").
    /// </summary>
    public static class EncodingTools
    {
        /// <summary>
        /// Reads the image of a backup file's text; a word that is not a hex byte throws
        /// FormatException.
        /// </summary>
        public static Data ToBytes(string s)
        {
            return new Data(s.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(h => byte.Parse(h, NumberStyles.HexNumber)).ToArray());
        }
    }

    /// <summary>
    /// Images are kept in backup files as text (EncodingTools), stored UTF-16 like the scripts.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// The UTF-16 bytes of the image's backup text, 16 bytes a line.
        /// </summary>
        public static byte[] Encrypt(Data d)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < d.Length; i++)
                sb.Append(d[i].ToString("X2")).Append(i % 16 == 15 ? "\r\n" : " ");
            return Encoding.Unicode.GetBytes(sb.ToString().TrimEnd());
        }
    }
}
