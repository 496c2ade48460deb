/*
 * Holds one command of an action with the flags that decide whether and where it runs, and runs it
 * against a DeploymentMachine. Execute chooses the channel by the machine's OperationSystem: a
 * Linux machine needs the SSH client that GetDeploymentMachineInfo stored, and any other machine
 * runs the command through cmd.exe on this computer. The outcome goes into Result and the text
 * into Output, while exceptions are written to LogFile rather than thrown.
 */
using System;

namespace Octopus
{
    /// <summary>
    /// A step: one command run on a machine.
    /// </summary>
    public class DeploymentStep : ICloneable
    {
        public enum RunArchitecture
        {
            All,
            X86,
            X64
        }

        public enum RunCommandResult
        {
            NotRun,
            Success,
            Fail
        }

        public string Command { get; set; }
        public bool IsEnabled { get; set; }
        public RunArchitecture Architecture { get; set; }
        public bool Try { get; set; }
        public bool WaitMachineActive { get; set; }
        public string LogFile { get; set; }
        public string Output { get; set; }
        public RunCommandResult Result { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Runs the command over SSH on a Linux machine, else through cmd.exe on this computer,
        /// and sets Output and Result (Success on exit code 0).
        /// </summary>
        public void Execute(DeploymentMachine machine)
        {
            // Stays null when the missing-client check throws, so Output then ends up null.
            string output = null;
            try
            {
                int exitcode;
                if (machine.OperationSystem == "Linux")
                {
                    if (machine.SSH == null)
                    {
                        throw new Exception(string.Format("Machine {0} is not connected over SSH.", machine.Name));
                    }
                    exitcode = SSHHelper.Execute(machine.SSH, this.Command, out output);
                }
                else
                {
                    exitcode = ProcessHelper.Execute("cmd.exe", null, "/c " + this.Command, out output);
                }
                // Any nonzero code fails the step, including the -1 that SSHHelper returns when no
                // exit status arrives.
                this.Result = exitcode == 0 ? RunCommandResult.Success : RunCommandResult.Fail;
            }
            catch (Exception ex)
            {
                LogHelper.Error(this.LogFile, ex.Message);
                // Setting Fail here makes a thrown step count the same as a nonzero exit.
                this.Result = RunCommandResult.Fail;
            }
            this.Output = output;
        }
    }
}
