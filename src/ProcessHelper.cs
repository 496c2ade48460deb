/*
 * Static helpers for starting, running, finding and stopping local processes. Execute runs a
 * program without a window, captures its standard output and error into one string and returns the
 * exit code; the four-argument form calls the five-argument one with echoing off. Launch, Execute
 * and IsLaunched rethrow failures as a plain Exception carrying only the original message, while
 * Kill writes each failure to the console and goes on to the next process.
 */
using System;
using System.Text;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Octopus
{
    public class ProcessHelper
    {
        /// <summary>
        /// Launch application.
        /// </summary>
        /// <param name="appPath">The full path of application.</param>
        public static Process Launch(string appPath)
        {
            Process p = new Process();
            try
            {
                p = Process.Start(appPath);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return p;
        }

        /// <summary>
        /// Execute application with out a GUI and wait for exit.
        /// </summary>
        /// <param name="appPath">The full path of application.</param>
        /// <param name="workingdirectory">Working directory.</param>
        /// <param name="arguments">The parameters of the application.</param>
        /// <param name="output">The application output.</param>
        public static int Execute(string appPath, string workingdirectory, string arguments, out string output)
        {
            return ProcessHelper.Execute(appPath, workingdirectory, arguments, out output, false);
        }

        public static int Execute(string appPath, string workingdirectory, string arguments, out string output, bool showCommand)
        {
            int exitcode;
            try
            {
                // When showCommand is true, the exact command line is echoed to the console before
                // the process starts.
                if (showCommand)
                {
                    Console.WriteLine(string.Format("{0} {1}", appPath, arguments));
                }
                ProcessStartInfo processinfo = new ProcessStartInfo(appPath, arguments);
                processinfo.CreateNoWindow = true;
                // UseShellExecute must be false for the standard output and error streams to be
                // redirected below.
                processinfo.UseShellExecute = false;
                // A null or empty workingdirectory leaves the child in the default working
                // directory.
                if (!string.IsNullOrEmpty(workingdirectory))
                {
                    processinfo.WorkingDirectory = workingdirectory;
                }
                processinfo.RedirectStandardError = true;
                processinfo.RedirectStandardOutput = true;
                using (Process p = Process.Start(processinfo))
                {
                    // Both streams are read while the process runs, so it never blocks on a full
                    // pipe.
                    Task<string> readOutput = p.StandardOutput.ReadToEndAsync();
                    Task<string> readError = p.StandardError.ReadToEndAsync();
                    // Waits at most 1,800,000 ms, which is 30 minutes, for the process to exit.
                    p.WaitForExit(1800000);
                    // Result blocks until each stream reaches end of file, which normally happens
                    // when the child closes its output on exit.
                    string strOutput = readOutput.Result;
                    string strError = readError.Result;
                    exitcode = p.ExitCode;
                    StringBuilder s = new StringBuilder();
                    // The returned text is all of stdout followed by all of stderr, each ending
                    // with a line break, so lines from the two streams are not interleaved in time
                    // order.
                    s.AppendLine(strOutput);
                    s.AppendLine(strError);
                    output = s.ToString();
                    p.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
            return exitcode;
        }

        /// <summary>
        /// Kill the process whith spciefied process name.
        /// </summary>
        /// <param name="processName">Process Name</param>
        public static void Kill(string processName)
        {
            // GetProcessesByName takes the name without an extension such as .exe; if nothing
            // matches, the array is empty and the loop kills nothing.
            Process[] processes = Process.GetProcessesByName(processName);
            Console.WriteLine("Find {0} processes which named {1}", processes.Length, processName);
            foreach (Process p in processes)
            {
                // Kill the process if it is launched.
                try
                {
                    Console.WriteLine("Try to kill process: {0}", processName);
                    p.Kill();
                    // WaitForExit with no timeout blocks until the killed process is gone, so
                    // matching processes are stopped one after another.
                    p.WaitForExit();
                }
                catch (System.ComponentModel.Win32Exception w32ex)
                {
                    Console.WriteLine("The process is terminating or could not be terminated. " + w32ex.Message);
                }
                catch (System.InvalidOperationException opex)
                {
                    Console.WriteLine("The process has already exited. " + opex.Message);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0} Exception caught.", ex);
                }
            }
        }

        public static bool IsLaunched(string processName)
        {
            try
            {
                Process[] processes = Process.GetProcessesByName(processName);
                // True when at least one process with that name is running on the local machine at
                // the time of the call.
                return !(processes.Length == 0);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
    }
}
