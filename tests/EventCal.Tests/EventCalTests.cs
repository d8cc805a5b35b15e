using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

using Xunit;

namespace EventCal.Tests
{
    /// <summary>
    /// Runs the built eventcal as a user does, in a fresh working folder that holds output/.
    /// </summary>
    public class EventCalTests : IDisposable
    {
        private string _dir = Path.Combine(Path.GetTempPath(), "eventcal-" + Guid.NewGuid().ToString("N"));

        public EventCalTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "output"));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private string Run(params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "eventcal"));
            foreach (string arg in args) info.ArgumentList.Add(arg);
            info.WorkingDirectory = _dir;
            info.RedirectStandardOutput = true;

            using (Process proc = Process.Start(info))
            {
                string output = proc.StandardOutput.ReadToEnd();
                proc.WaitForExit();
                return output;
            }
        }

        private void Write(string name, string text)
        {
            File.WriteAllText(Path.Combine(_dir, name), text);
        }

        private string[] OutputFiles()
        {
            return Directory.GetFiles(Path.Combine(_dir, "output"));
        }

        [Fact]
        public void NoArgumentsPrintUsage()
        {
            string output = Run();

            Assert.Contains("eventcal calendar-config-file [-no] [-pass=password]", output);
            Assert.Empty(OutputFiles());
            Assert.Single(Directory.GetFileSystemEntries(_dir));
        }

        [Fact]
        public void BuildsSortedEventListWithoutUpload()
        {
            Write("club.cal", "events=club\nlibrary=club.lib\n");
            Write("club.lib", "* comment=ignored\nMeeting = Meeting, dues=5\n");
            Write("club.in", "* comment\nHeader\n\n[begindata]\nYEAR|26\nMONTH|3\n15|@meeting\n7|Cleanup\n"
                           + "MONTH|12\n1|Party\n[enddata]\nBetween\n[BEGINDATA]\nYEAR|2027\nMONTH|1\n2|New year\n[ENDDATA]\n");

            string output = Run("-no", "club.cal");

            Assert.Contains("NOTICE: Due to -no command-line parm, the events will not be uploaded.", output);
            string outFile = Assert.Single(OutputFiles());
            Assert.Matches(new Regex(@"^club_\d{12}\.txt$"), Path.GetFileName(outFile));
            Assert.Equal(new string[] { "Header", "[BEGINDATA]", "20260307|Cleanup", "20260315|Meeting, dues=5",
                                        "20261201|Party", "[ENDDATA]", "Between", "[BEGINDATA]", "20270102|New year", "[ENDDATA]" },
                         File.ReadAllLines(outFile));
        }

        [Fact]
        public void UploadsToFtpServer()
        {
            string root = Path.Combine(_dir, "ftproot");
            Directory.CreateDirectory(Path.Combine(root, "pub"));
            Write("club.cal", "events=club\nftp=127.0.0.1\nftpuser=bob\nftpdir=pub\nftpfile=ev.txt\n");
            Write("club.in", "[BEGINDATA]\nYEAR|2026\nMONTH|5\n4|Picnic\n[ENDDATA]\n");

            ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3");
            foreach (string arg in new string[] { "-m", "pyftpdlib", "-i", "127.0.0.1", "-p", "21", "-w", "-u", "bob", "-P", "se=cret", "-d", root })
            {
                info.ArgumentList.Add(arg);
            }
            info.RedirectStandardError = true;

            using (Process server = Process.Start(info))
            {
                try
                {
                    WaitForPort(21);

                    string output = Run("club.cal", "-pass=se=cret");

                    Assert.Contains("Getting ready to upload...", output);
                    Assert.Contains("Finished.", output);
                    Assert.Equal(File.ReadAllText(Assert.Single(OutputFiles())), File.ReadAllText(Path.Combine(root, "pub", "ev.txt")));

                    output = Run("club.cal", "-pass=wrong");

                    Assert.Contains("Error: Exception occurred.", output);
                    Assert.Matches(new Regex(@"Upload of 'output/club_\d{12}\.txt' failed\."), output);
                }
                finally
                {
                    server.Kill(true);
                }
            }
        }

        private static void WaitForPort(int port)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new TimeoutException("The FTP server did not start.");
        }

        [Fact]
        public void ReportsInputErrors()
        {
            Assert.Contains("Error: The calendar file 'missing.cal' does not exist.", Run("missing.cal"));

            Write("noevents.cal", "library=club.lib\n");
            Assert.Contains("Error: No 'events' parameter specified. Stopping...", Run("noevents.cal"));

            Write("nolib.cal", "events=club\nlibrary=missing.lib\n");
            string output = Run("nolib.cal");
            Assert.Contains("Error: The library file 'missing.lib' does not exist.", output);
            Assert.Contains("Error: Library load failed.", output);
            Assert.Empty(OutputFiles());

            Write("noftp.cal", "events=club\nftpfile=\n");
            Write("club.in", "Only line\n");
            output = Run("noftp.cal");
            Assert.Contains("Error: No FTP server is defined.", output);
            Assert.Contains("Error: No FTP user is defined.", output);
            Assert.Contains("Error: No FTP password is provided for the user.", output);
            Assert.Contains("Error: No file name for the uploaded file is provided.", output);
            Assert.DoesNotContain("Getting ready to upload...", output);
        }
    }
}
