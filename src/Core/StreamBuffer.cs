using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace telroVex.Core
{
    /// <summary>
    /// A list of strings (lines or tokens) read one by one from a read position.
    /// </summary>
    public class StreamBuffer : List<string>
    {
        private int position;

        /// <summary>
        /// Moves the read position back to the first item.
        /// </summary>
        public void ClearCount()
        {
            position = 0;
        }

        /// <summary>
        /// True when no item is left to read.
        /// </summary>
        public bool EOB()
        {
            return position >= Count;
        }

        /// <summary>
        /// The next item, or text once none is left.
        /// </summary>
        public string Read(string text)
        {
            if (EOB()) return text;
            return this[position++];
        }

        public int ReadInt(string text)
        {
            return int.Parse(Read(text), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }

        public double ReadDouble(string text)
        {
            return double.Parse(Read(text), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The next item written as a real number, such as "3." or "1234.0", as an int.
        /// </summary>
        public int ReadIntWithDbl(string text)
        {
            return Convert.ToInt32(ReadDouble(text));
        }

        /// <summary>
        /// Skips header lines, then adds every whitespace-separated token of the other lines.
        /// </summary>
        public void GetBufferFree(string fileName, int header)
        {
            foreach (string line in ReadLines(fileName, header))
            {
                AddRange(line.StringToStringsWithSpace());
            }
        }

        /// <summary>
        /// Skips header lines, then adds every comma-separated field of the other lines, trimmed;
        /// with flag false an empty field is not added.
        /// </summary>
        public void GetBufferCSV(string fileName, int header, bool flag)
        {
            foreach (string line in ReadLines(fileName, header))
            {
                foreach (string field in line.Split(','))
                {
                    string s = field.Trim();
                    if (flag || s != "") Add(s);
                }
            }
        }

        private static IEnumerable<string> ReadLines(string fileName, int header)
        {
            using (StreamReader stream = new StreamReader(fileName))
            {
                string line;
                for (int i = 0; i < header && stream.ReadLine() != null; i++) { }
                while ((line = stream.ReadLine()) != null) yield return line;
            }
        }
    }
}
