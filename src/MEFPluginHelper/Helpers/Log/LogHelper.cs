/*
 * Appends one formatted line per call to a log file under the program data folder, but only when
 * that file already existed when the class was first used; otherwise each call formats the line
 * and discards it. Any I/O error is written to the console instead of being thrown, so logging
 * never interrupts the caller.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace MEFPluginHelper.Helpers.Log
{
    /// <summary>
    /// Log tool
    /// </summary>
    static class LogHelper
    {
        private static readonly string path = GlobalVariable.ProgramDataPath + GlobalVariable.DataSubFolder;
        private static readonly string filename = path + "\\BriveriaProArt.log";

        /// <summary>
        /// Evaluated once, in the static initializer, so creating the log file while the program
        /// runs does not turn logging on until the process restarts.
        /// </summary>
        private static readonly bool isWriteLog = File.Exists(filename);

        internal static void Log(
            string className,
            string message = "",
            [CallerMemberName] string memberName = "",
             [CallerLineNumber] int sourceLineNumber = 0)
        {
            try
            {
                // Each line reads [timestamp][className.member][line]: message; member and line
                // are filled in by the compiler from the call site unless passed explicitly.
                string content = string.Format(@"[{0}][{1}.{2}][{3}]: {4}",
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),
                    className,
                    memberName,
                    sourceLineNumber,
                    message
                );

                if (isWriteLog)
                {
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);
                    }


                    if (!File.Exists(filename))
                    {
                        using (StreamWriter sw = File.CreateText(filename))
                        {
                            sw.WriteLine(content);
                            sw.Close();
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(filename))
                        {
                            sw.WriteLine(content);
                            sw.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

        }

        [Conditional("DEBUG")]
        private static void DebugWriteLine(string logMsg)
        {
        }
    }
}
