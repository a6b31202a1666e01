/*
 * Appends each exception's timestamped message and stack trace, plus blank separator lines, to an
 * error file, creating the file first if needed, and swallows any failure.
 */
using System;
using System.IO;
using System.Threading;

namespace GTA5_VEHICLES_PERSISTENCE
{
    /// <summary>
    /// Logging errors
    /// </summary>
    public static class Logger
    {
        static string _error_file_path = MainScript.ERROR_FILE_PATH;

        public static void Log(Exception EX)
        {
            try
            {
                Action action = () =>
                {
                    string data = $"[{DateTime.Now}] [ERROR] : {EX.Message}"
                      + Environment.NewLine
                      + $"Occurred in {EX.StackTrace}"
                      + Environment.NewLine;
                    File.AppendAllText(_error_file_path, data + Environment.NewLine + Environment.NewLine);
                };

                if (!File.Exists(_error_file_path))
                {
                    // Dispose closes the handle returned by File.Create, so the append can open
                    // the file.
                    File.Create(_error_file_path).Dispose();
                    Thread.Sleep(200);
                    // If the file still doesn't exist after the pause, the entry is dropped
                    // without error.
                    if (File.Exists(_error_file_path))
                        new ThreadStart(action).Invoke();
                }
                else
                {
                    // Invoking ThreadStart runs the action synchronously on the caller's thread;
                    // no new thread starts.
                    new ThreadStart(action).Invoke();
                }

            }
            catch
            {

            }
        }
    }     
}
