/*
 * Reads a text file line by line and hands each line to an awkRow to split into fields, either by
 * a single character (space by default) or by a string delimiter. The file stays open until Close,
 * and Next returns -1 once it is closed or at end of file.
 */
using System.IO;

namespace BELRENIX.Utility
{
    public class awkLite
    {
        protected StreamReader _input = null;
        protected awkRow _row = new awkRow();
        protected char[] _delim = new char[1] { ' ' };
        protected int _lineCount = 0;
        /// <summary>
        /// When set, this string delimiter is used in Next instead of _delim.
        /// </summary>
        protected string _strDelim = null;

        public awkLite(string filename)
        {
            _input = new StreamReader(filename);
            _delim[0] = ' ';
        }

        public awkLite(string filename, char fldDelimiter)
        {
            _input = new StreamReader(filename);
            _delim[0] = fldDelimiter;
        }

        public awkLite(string filename, char fldDelimiter, System.Text.Encoding encoding)
        {
            _input = new StreamReader(filename, encoding);
            _delim[0] = fldDelimiter;
        }

        public awkLite(string filename, string delimiter)
        {
            _input = new StreamReader(filename);
            _strDelim = delimiter;
        }

        public int Next(awkRow row)
        {
            string line = null;

            if (_input == null) return -1;

            line = _input.ReadLine();
            if (line == null) return -1;

            // Counts every line read, blank ones included.
            _lineCount++;

            if (_strDelim == null)
            {
                // A line read here always yields at least one field, so callers looping while the
                // result is positive stop only at end of file.
                return row.row(line, _delim);
            }

            return row.row(line, _strDelim);
        }

        public void Close()
        {
            if (_input == null) return;

            _input.Close();
            _input = null;
        }

        public int LineCount()
        {
            return _lineCount;
        }
    }
}
