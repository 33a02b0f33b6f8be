/*
 * Writes timestamped lines to a text log in the background, and only while loggingEnabled is true.
 * Log puts a message on a shared queue under a lock and starts a thread-pool worker if none is
 * running; the worker takes messages one at a time, adds a banner if the file is missing and
 * appends each line, clearing the running flag once the queue is empty. StartLogging and
 * EndLogging write banner lines directly, and the log lives in the roaming application data folder
 * unless SetLogFileLocation was given a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace SBComServer {
    public static class Logging {
        private static readonly string _appdata = Environment.GetFolderPath(
                Environment.SpecialFolder.ApplicationData) +
            "\\836SituationBoard";

        private static string logpath = "";
        private static bool logpathset = false;
        private static Queue<string> MessageQueue = new Queue<string>();
        private static bool messageQueueRunning = false;

        public static bool loggingEnabled = false;

        /// <summary>
        /// Computed on each read, so a later SetLogFileLocation changes where the next line goes.
        /// </summary>
        public static string LogPath {
            get {
                return logpathset ? Path.Combine(logpath, "SBS-LOG.txt") : Path.Combine(_appdata, "SBS-LOG.txt");
            }
        }

        public static void SetLogFileLocation(string path) {
            // Null or empty leaves the current location in place.
            if (string.IsNullOrEmpty(path))
                return;
            logpathset = true;
            logpath = path;
        }

        public static void StartLogging() {
            if (!loggingEnabled)
                return;
            if (!File.Exists(LogPath)) {
                using (StreamWriter streamWriter = File.CreateText(LogPath)) {
                    streamWriter.WriteLine("--------------------------------------------");
                    streamWriter.WriteLine("--- Begin  Logging -------------------------");
                    streamWriter.WriteLine("--------------------------------------------");
                }
            } else {
                using (StreamWriter streamWriter = File.AppendText(LogPath)) {
                    streamWriter.WriteLine("--------------------------------------------");
                    streamWriter.WriteLine("--- Begin  Logging -------------------------");
                    streamWriter.WriteLine("--------------------------------------------");
                }
            }
        }

        public static void Log(string toLog) {
            if (!loggingEnabled)
                return;
            // The flag is tested and set under the same lock the worker holds when it clears it,
            // so a message queued just after the worker found the queue empty starts a new worker.
            lock (MessageQueue) {
                MessageQueue.Enqueue(toLog);
                if (!messageQueueRunning) {
                    messageQueueRunning = true;
                    // UnsafeQueueUserWorkItem does not carry the caller's execution context to the
                    // worker.
                    ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(ProcessQueuedItems), null);
                }
            }
        }

        public static void EndLogging() {
            if (!loggingEnabled)
                return;
            if (File.Exists(LogPath)) {
                using (StreamWriter streamWriter = File.AppendText(LogPath)) {
                    streamWriter.WriteLine("--------------------------------------------");
                    streamWriter.WriteLine("--- End  Logging ---------------------------");
                    streamWriter.WriteLine("--------------------------------------------");
                    streamWriter.WriteLine();
                    streamWriter.WriteLine();
                }
            }
        }

        private static void ProcessQueuedItems(object ignored) {
            while (true) {
                string text;
                lock (MessageQueue) {
                    if (MessageQueue.Count == 0) {
                        messageQueueRunning = false;
                        break;
                    }
                    text = MessageQueue.Dequeue();
                }
                // The file work runs outside the lock, so callers of Log are not held up by disk
                // writes.
                try {
                    if (!File.Exists(LogPath))
                        StartLogging();
                    // The "F" pattern is the current culture's full date and long time, so line
                    // prefixes vary with system culture.
                    DateTime now = DateTime.Now;
                    using (StreamWriter streamWriter = File.AppendText(LogPath))
                        streamWriter.WriteLine(now.ToString("F") + " -- " + text);
                } catch {
                    // On a write failure this line is lost; a new worker carries on with the queue
                    // in place of this one, so only one worker runs at a time.
                    ThreadPool.UnsafeQueueUserWorkItem(new WaitCallback(ProcessQueuedItems), null);
                    break;
                }
            }
        }
    }
}
