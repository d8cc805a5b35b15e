/*
 * Parms holds settings read from key=value text files in a case-insensitive map, and CmdLineParser
 * splits command-line arguments into named options and positional values. In Parms, keys are
 * upper-cased on load and on every lookup, so "Ftp" and "FTP" match, and a repeated key keeps its
 * last value. CmdLineParser upper-cases option names unless asked to be case-sensitive.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace BELRENIX.Utility
{
    public class Parms
    {
        protected Dictionary<string, string> _parms = new Dictionary<string, string>();

        public int LoadParms(string filename)
        {
            StreamReader rdr = new StreamReader(filename);
            string buffer = rdr.ReadLine();
            string[] nodes = new string[0];
            while (buffer != null)
            {
                // Splitting at the first '=' only keeps any later '=' in the value: "url = a=b"
                // stores key "URL" with value "a=b". Lines without '=' are skipped.
                nodes = buffer.Split('=', 2);
                if (nodes.Length > 1)
                {
                    _parms[nodes[0].ToUpper().Trim()] = nodes[1].Trim();
                }

                buffer = rdr.ReadLine();
            }

            rdr.Close();

            // The count is of distinct keys in the map, which also holds keys from earlier loads
            // or Set calls.
            return _parms.Count;
        }

        public string Get(string key)
        { // NOTE: Suggest calling 'Is' first
            // A missing key and an empty value both return "". Lookup keys are upper-cased but not
            // trimmed, unlike keys read from a file.
            if (_parms.ContainsKey(key.ToUpper())) return _parms[key.ToUpper()];

            return "";
        }

        public int GetInt(string key)
        {
            // A missing key gives -1; a present value that is not an integer makes Convert.ToInt32
            // throw.
            if (_parms.ContainsKey(key.ToUpper())) return Convert.ToInt32(_parms[key.ToUpper()]);
            return -1;
        }

        public bool Is(string key)
        {
            if (_parms.ContainsKey(key.ToUpper())) return true;

            return false;
        }

        public bool isTrue(string key)
        {
           if (_parms.ContainsKey(key.ToUpper()))
           {
              string lckVal = _parms[key.ToUpper()].ToUpper();
              // The comparison is case-insensitive and only "true" or "1" count, so "yes" is
              // false.
              if (lckVal == "TRUE" || lckVal == "1") return true;
           }
           return false;
        }

        public void Set(string key, string value)
        {
            // Unlike LoadParms, neither key nor value is trimmed here.
            _parms[key.ToUpper()] = value;
        }

        public void Dump()
        {
            foreach (KeyValuePair<string, string> kvp in _parms)
            {
                Console.WriteLine("Parm: {0} = {1}", kvp.Key, kvp.Value);
            }
        }
    }

    public class CmdLineParser
    {
        protected Dictionary<string, string> _key = new Dictionary<string, string>();
        protected List<string> _position = new List<string>();
        protected bool _caseSensitive = false;

        public void LoadCmdLine(string [] args, bool caseSensitive)
        {
            _caseSensitive = caseSensitive;

            string[] nodes = new string[0];
            string key = "";
            bool bParm = false;
            for (int i = 0; i < args.Length; i++)
            {
                bParm = false;
                key = args[i];
                // Arguments starting with "--", "-" or "/" are options, and testing "--" first
                // strips both dashes. Anything else is kept in order as a positional value.
                if (args[i].StartsWith("--") == true)
                {
                    bParm = true;
                    key = args[i].Substring(2);
                }
                else if (args[i].StartsWith("-") == true)
                {
                    bParm = true;
                    key = args[i].Substring(1);
                }
                else if (args[i].StartsWith("/") == true)
                {
                    bParm = true;
                    key = args[i].Substring(1);
                }

                if (bParm == true)
                {
                    // "-pass=a=b" stores "a=b" under PASS; a bare "-no" stores "", so Is still
                    // finds it.
                    nodes = key.Split('=', 2);
                    if (nodes.Length > 1)
                    {
                        _key[Normalize(nodes[0])] = nodes[1];
                    }
                    else
                    {
                        _key[Normalize(nodes[0])] = "";
                    }
                }
                else
                {
                    _position.Add(key);
                }
            }
        }

        private string Normalize(string inp)
        {
            if (!_caseSensitive) return inp.ToUpper();
            return inp;
        }

        public bool Is(string key)
        {
            if (_key.ContainsKey(Normalize(key))) return true;
            return false;
        }

        public string Get(string key)
        {
            if (_key.ContainsKey(Normalize(key))) return _key[Normalize(key)];
            return "";
        }

        public string getByPos(int pos)
        {
            // Positions are 1-based; a position past the end returns "".
            if (_position.Count >= pos) return _position[pos - 1];
            return "";
        }
    }
}
