/*
 * Appends timestamped TCP log lines to a text file when logging is on; it starts off, and only
 * ToggleLogging changes it. Every call opens the file, writes and closes it. Any call that finds
 * the file missing first writes a begin banner.
 */
using System;
using System.IO;

namespace SituationBoard.TCP
{
    public static class TCPLogging
    {
        private static bool loggingEnabled = false;
        public static bool LoggingEnabled { get { return loggingEnabled; } }

        /// <summary>
        /// The path is relative, so it resolves against the process's current directory.
        /// </summary>
        public static string logPath = ".\\TCP-LOG.txt";

        public static void StartLogging()
        {
            if (!LoggingEnabled)
            {
                return;
            }

            // The same begin banner is written whether the file is new or existing; CreateText
            // makes a new file and AppendText adds to the end.
            if (!File.Exists(logPath))
            {
                using (StreamWriter stream = File.CreateText(logPath))
                {
                    stream.WriteLine("--------------------------------------------");
                    stream.WriteLine("--- Begin  Logging -------------------------");
                    stream.WriteLine("--------------------------------------------");
                }
            }
            else
            {
                using (StreamWriter stream = File.AppendText(logPath))
                {
                    stream.WriteLine("--------------------------------------------");
                    stream.WriteLine("--- Begin  Logging -------------------------");
                    stream.WriteLine("--------------------------------------------");
                }
            }
        }

        public static void Log(string toLog)
        {
            if (!LoggingEnabled)
            {
                return;
            }

            if (!File.Exists(logPath))
            {
                StartLogging();
            }

            DateTime currentTime = DateTime.Now;

            using (StreamWriter stream = File.AppendText(logPath))
            {
                // The "F" pattern gives the full date and long time in the current culture,
                // followed by " -- " and the text.
                stream.WriteLine(currentTime.ToString("F") + " -- " + toLog);
            }
        }

        public static void EndLogging()
        {
            if (!LoggingEnabled)
            {
                return;
            }

            if (!File.Exists(logPath))
            {
                StartLogging();
            }

            using (StreamWriter stream = File.AppendText(logPath))
            {
                stream.WriteLine("--------------------------------------------");
                stream.WriteLine("--- End  Logging ---------------------------");
                stream.WriteLine("--------------------------------------------");
                // Two blank lines separate this session from the next begin banner.
                stream.WriteLine();
                stream.WriteLine();
            }
        }

        public static void ToggleLogging()
        {
            loggingEnabled = !loggingEnabled;
        }
    }
}
