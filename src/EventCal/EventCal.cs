/*
 * Command-line tool that builds an event list from a calendar parameter file and uploads it by
 * FTP. Main reads the options, loads the parameter file named by the first positional argument,
 * and then loads an optional library of named values before process, because process resolves
 * "@name" values through that library. process copies "<events>.in" to a timestamped output file
 * and rewrites each [BEGINDATA]...[ENDDATA] block as date-sorted "yyyyMMdd|text" lines. Unless
 * "-no" is given, the output is then sent to the FTP server set in the parameter file.
 */
using System;
using System.Collections.Generic;
using System.IO;

using BELRENIX.Utility;
using EnterpriseDT.Net;
using EnterpriseDT.Net.Ftp;

namespace EventCal
{
    class EventCal
    {
        bool _upload = true;
        private   Parms   _parms = null;
        private   string calFile = string.Empty;

        /// <summary>
        /// Library entries map an upper-cased name to its replacement text; loadLibrary fills them
        /// and nodeValue reads them.
        /// </summary>
        Dictionary<string, string> libs = new Dictionary<string, string>();

        [STAThread]
        static void Main(string[] args)
        {
            EventCal p = new EventCal();
            string outFn;

            // With no arguments at all, only the usage text is printed.
            if (args.Length < 1)
                p.showUsage();

            else
            {
                CmdLineParser cmdLine = new CmdLineParser();

                // Option names are matched case-insensitively, so "-NO" and "/no" also stop the
                // upload.
                cmdLine.LoadCmdLine(args, false);

                if (cmdLine.Is("no")) p._upload = false;

                // The first positional argument is taken as the calendar file, so options may come
                // before or after it.
                p.calFile = cmdLine.getByPos(1);
                if (!File.Exists(p.calFile))
                {
                    Console.WriteLine("Error: The calendar file '{0}' does not exist.", p.calFile);
                    return;
                }
                p._parms = new Parms();
                p._parms.LoadParms(p.calFile);

                // process builds its input and output names from this parameter, so the run stops
                // here without it.
                if (!p._parms.Is("events"))
                {
                    Console.WriteLine("Error: No 'events' parameter specified. Stopping...");
                    return;
                }

                if (!p.loadLibrary())
                {
                    Console.WriteLine("Error: Library load failed.");
                    return;
                }

                outFn = p.process();

                // The upload needs a non-empty output path, which process returns whenever the
                // events parameter is set.
                if (p._upload)
                {
                    if (!String.IsNullOrEmpty(outFn))
                    {
                        string server    = string.Empty,
                               user      = string.Empty,
                               pass      = string.Empty,
                               remoteDir = string.Empty,
                               fileName  = "event.txt";

                        // Get file name from calendar to move to ftp server
                        // This will be the event.txt file
                        if (p._parms.Is("ftp"    )) server    = p._parms.Get("ftp"    );
                        if (p._parms.Is("ftpuser")) user      = p._parms.Get("ftpuser");
                        if (p._parms.Is("ftppass")) pass      = p._parms.Get("ftppass");
                        if (p._parms.Is("ftpdir" )) remoteDir = p._parms.Get("ftpdir" );
                        if (p._parms.Is("ftpfile")) fileName  = p._parms.Get("ftpfile");

                        // allow pass on command line to override the .cal file
                        if (cmdLine.Is("pass")) pass = cmdLine.Get("pass");

                        // Every missing FTP setting is reported before the upload is skipped, not
                        // just the first one found.
                        bool bContinue = true;

                        if (String.IsNullOrEmpty(server))
                        {
                            Console.WriteLine("Error: No FTP server is defined.");
                            bContinue = false;
                        }

                        if (String.IsNullOrEmpty(user))
                        {
                            Console.WriteLine("Error: No FTP user is defined.");
                            bContinue = false;
                        }

                        if (String.IsNullOrEmpty(pass))
                        {
                            Console.WriteLine("Error: No FTP password is provided for the user.");
                            bContinue = false;
                        }

                        if (String.IsNullOrEmpty(fileName))
                        {
                            Console.WriteLine("Error: No file name for the uploaded file is provided.");
                            bContinue = false;
                        }

                        if (bContinue)
                        {
                            if (!p.upload(outFn, server, user, pass, remoteDir, fileName))
                            {
                                Console.WriteLine("Upload of '{0}' failed.", outFn);
                            }
                        }
                    }
                }
                else
                {
                    Console.WriteLine("\nNOTICE: Due to -no command-line parm, the events will not be uploaded.");
                }
            }
        }

        /// <summary>
        /// Returns false only when a library is named but its file is missing; with no library
        /// parameter it succeeds and the table stays empty.
        /// </summary>
        bool loadLibrary()
        {
            if (_parms.Is("library"))
            {
                if (!File.Exists(_parms.Get("library")))
                {
                    Console.WriteLine("Error: The library file '{0}' does not exist.", _parms.Get("library"));
                    return false;
                }

                awkLite awk = new awkLite(_parms.Get("library"), '=');
                awkRow row = new awkRow();

                while (awk.Next(row) > 0)
                {
                    if (row.isBlank) continue;

                    if (row.line.StartsWith("*")) continue;

                    if (row.flds > 1)
                    {
                        // Lines starting with '*' are comments and lines without '=' are ignored.
                        // glom(2) rejoins the rest, so "xmas = Christmas = Eve" stores "Christmas
                        // = Eve" under XMAS, and a repeated name keeps its last value.
                        libs[row.nodes[0].Trim().ToUpper()] = row.glom(2).Trim();
                    }
                }

                awk.Close();
            }

            return true;
        }

        /// <summary>
        /// Returns the output file's path once the whole input has been copied and the writer
        /// closed.
        /// </summary>
        string process()
        {
            string year = string.Empty,
                   month = string.Empty,
                   date = string.Empty;

            bool bEventsArea = false;

            string evFile = string.Empty;
            string outFile = string.Empty;

            // The zero-padded date keys sort in calendar order; a second event on the same date
            // replaces the first.
            SortedDictionary<string, string> events = new SortedDictionary<string, string>();

            StreamWriter wtr = null;

            DateTime dt = DateTime.Now;

            if (_parms.Is("events"))
            {
                evFile = _parms.Get("events") + ".in";
                // The output goes under a relative "output" folder, which must already exist
                // in the working directory. 9:05 on 3 Jan 2024 gives 202401030905.
                outFile = Path.Combine("output", string.Format("{0}_{1}.txt",
                                        _parms.Get("events"), dt.ToString("yyyyMMddHHmm")
                                        ));
                wtr = new StreamWriter(outFile);
            }

            awkLite awk = new awkLite(evFile, "|");
            awkRow row = new awkRow();

            // Blank lines and lines starting with '*' are dropped everywhere, including outside
            // the data blocks.
            while (awk.Next(row) > 0)
            {
                if (row.isBlank) continue;
                if (row.line.StartsWith("*")) continue;
                if (row.line.ToUpper().Trim() == "[BEGINDATA]")
                {   // beginning area of file to dump
                    wtr.WriteLine(row.line.ToUpper().Trim());
                    bEventsArea = true;
                }
                else if (row.line.ToUpper().Trim() == "[ENDDATA]")
                {   // end of area of events
                    // Each block is written sorted and then cleared, so blocks never mix, while
                    // year and month carry over into later blocks.
                    dumpEvents(ref events, wtr);
                    events.Clear();
                    wtr.WriteLine(row.line.ToUpper().Trim());
                    bEventsArea = false;
                }
                else
                {
                    if (bEventsArea)
                    {   // common area of calendar .. definitions
                        // Inside a block, "YEAR|24" and "MONTH|3" set the prefix to "2024" and
                        // "03", and a day line "5|Picnic" then becomes key "20240305".
                        switch (row.nodes[0].ToUpper())
                        {
                            case "YEAR":
                                year = row.nodes[1];

                                if (year.Length < 4) year = "20" + year;

                                break;

                            case "MONTH":
                                month = row.nodes[1];
                                if (month.Length < 2) month = "0" + month;
                                break;

                            default:
                                // Lines with a single field are skipped; glom(2) rejoins any
                                // further fields with '|' so the event text keeps them.
                                if (row.flds > 1)
                                {
                                    date = string.Format("{0}{1}{2}",
                                            year, month,
                                            row.nodes[0].Length < 2 ? "0" + row.nodes[0] : row.nodes[0]);

                                    events[date] = nodeValue(row.glom(2).Trim());
                                }

                                break;
                        }
                    }
                    else
                    {
                        // Outside a block, lines are copied in order, though trimmed.
                        wtr.WriteLine(row.line);
                    }
                }
            }

            awk.Close();
            wtr.Close();

            return outFile;
        }

        /// <summary>
        /// Writes one "date|text" line per event in key order.
        /// </summary>
        void dumpEvents(ref SortedDictionary<string, string> events, StreamWriter wtr)
        {
            foreach (KeyValuePair<string, string> kvp in events)
            {
                wtr.WriteLine("{0}|{1}", kvp.Key, kvp.Value);
            }
        }

        string nodeValue(string val)
        {
            if (val.StartsWith("@"))
            {
                string libName = val.Substring(1).ToUpper();

                if (libs.ContainsKey(libName))
                {
                    return libs[libName];
                }
            }

            return val;
        }

        /// <summary>
        /// Connects, changes directory when one is given, and uploads inFn under the remote name
        /// outFn. Any exception is printed and turned into a false result, and the connection is
        /// closed in every case.
        /// </summary>
        protected bool upload(string inFn, string srvr, string user, string pass, string dir, string outFn)
        {
            bool retVal = true;

            FTPConnection myFtpConnection = new FTPConnection();

            try
            {
                myFtpConnection.ServerAddress = srvr;
                myFtpConnection.UserName = user;
                myFtpConnection.Password = pass;
                myFtpConnection.Connect();

                if (!string.IsNullOrEmpty(dir))
                {
                    myFtpConnection.ChangeWorkingDirectory(dir);
                }

                Console.WriteLine("Getting ready to upload...");
                myFtpConnection.UploadFile(inFn, outFn);


                Console.WriteLine("Finished.");

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: Exception occurred. {0}", e.Message);
                retVal = false;
            }
            finally
            {
                myFtpConnection.Close();
            }

            return retVal;
        }

        protected void showUsage()
        {
            Console.WriteLine("\neventcal calendar-config-file [-no] [-pass=password]\n");
            Console.WriteLine("\t -no = no upload of completed file");
            Console.WriteLine("\t -pass = optional password for FTP site, if not in .cal file");
        }
    }
}
