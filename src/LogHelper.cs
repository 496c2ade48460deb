using System;
using System.IO;

namespace Octopus
{
    public class LogHelper
    {
        /// <summary>
        /// Appends one time-stamped line to the log file.
        /// </summary>
        public static void Log(string file, string message)
        {
            File.AppendAllText(file, string.Format("{0} {1}{2}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message, Environment.NewLine));
        }

        /// <summary>
        /// Appends one time-stamped line marked as an error.
        /// </summary>
        public static void Error(string file, string message)
        {
            LogHelper.Log(file, string.Format("ERROR: {0}", message));
        }
    }
}
