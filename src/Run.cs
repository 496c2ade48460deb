/*
 * Carries out one deployment run on one machine. Each action of the run is cloned, and its enabled
 * steps are executed in order after the placeholders in each step command are filled from the
 * machine's fields or the parameter list. Result is shared across actions, so once an action
 * fails, later actions run only if they are marked fixed. Progress, step output and the final
 * outcome go to LogFile, and any SSH session on the machine is disconnected at the end, whether or
 * not an exception occurred.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;

namespace Octopus
{
    public class Run
    {
        public DeploymentMachine Machine { get; set; }
        public DeploymentRun CurrentRun { get; set; }
        public List<Parameter> Parameters { get; set; }
        public string LogFile { get; set; }
        /// <summary>
        /// Result starts at the enum's default value. DoRun sets it to Fail on the first failed
        /// action and to Pass at the end otherwise, and the finally block reports any other value
        /// as Not Run.
        /// </summary>
        public DeploymentRun.RunResult Result { get; set; }

        private string BuildStepCommand(string command)
        {
            string cmdTemp = command;
            // Placeholders look like {%NAME%}. The lazy group stops at the first closing %}, so
            // "{%A%}-{%B%}" yields two matches, A and B.
            MatchCollection collection = Regex.Matches(command, "{%(.+?)%}", RegexOptions.IgnoreCase);
            if (collection.Count > 0)
            {
                foreach (Match cmdVar in collection)
                {
                    string cmdVarName = cmdVar.Groups[1].Value;
                    // The switch compares case-sensitively, so {%machinename%} is not treated as a
                    // machine field and is looked up as a parameter instead.
                    switch (cmdVarName)
                    {
                        case "MACHINENAME":
                            // Replace swaps every occurrence of the placeholder text, so a
                            // repeated placeholder is filled at once and its later matches change
                            // nothing.
                            cmdTemp = cmdTemp.Replace(cmdVar.Value, Machine.Name); 
                            break;
                        case "MACHINEIP":
                            cmdTemp = cmdTemp.Replace(cmdVar.Value, Machine.IP);
                            break;
                        case "MACHINEUSERNAME":
                            cmdTemp = cmdTemp.Replace(cmdVar.Value, Machine.Username);
                            break;
                        case "MACHINEPASSWORD":
                            cmdTemp = cmdTemp.Replace(cmdVar.Value, Machine.Password);
                            break;
                        case "MACHINEDOMAIN":
                            cmdTemp = cmdTemp.Replace(cmdVar.Value, Machine.Domain);
                            break;
                        default:
                            // Parameter names are matched case-sensitively. An unknown name is
                            // only logged, and Single throws if two parameters share the name.
                            if (Parameters.Where(o => o.Name.Equals(cmdVarName)).Count() == 0)
                            {
                                LogHelper.Error(LogFile, string.Format("Cannot find the parameter {0}", cmdVar.Value));
                            }
                            else
                            {
                                cmdTemp = cmdTemp.Replace(cmdVar.Value, Parameters.Where(o => o.Name.Equals(cmdVarName)).Single().Value);
                            }
                            break;
                    }
                }
                // Recursion ends once a pass fills no placeholder; one whose parameter is missing
                // stays in the text.
                if (cmdTemp != command)
                {
                    cmdTemp = BuildStepCommand(cmdTemp);
                }
            }
            else
            {
                cmdTemp = command;
            }
            return cmdTemp;
        }

        public void DoRun()
        {
            try
            {
                // Write log of machine
                LogHelper.Log(LogFile, string.Format("Machine Name: {0}, Operation System: {1}, Architecture: {2}", this.Machine.Name, this.Machine.OperationSystem, this.Machine.Architecture));
                LogHelper.Log(LogFile, string.Format("RUN: {0}", this.CurrentRun.Name));
                foreach (DeploymentAction a in this.CurrentRun.Actions)
                {
                    // Results and the substituted Command are written to clones, not to the action
                    // and step objects held by CurrentRun, which every machine's thread shares.
                    DeploymentAction action = a.Clone() as DeploymentAction;
                    LogHelper.Log(LogFile, string.Format("ACTION: {0}", action.Name));
                    if (this.Result == DeploymentRun.RunResult.Fail && !action.IsFixed)
                    {
                        action.Result = DeploymentAction.ActionResult.NotRun;
                        LogHelper.Log(LogFile, string.Format("ACTION: {0} Not Run, Ignored", action.Name));
                    }
                    else
                    {
                        foreach (DeploymentStep s in action.ActionSteps.Where(o => o.IsEnabled))
                        {
                            // Every enabled step is preceded by a fixed two-second pause,
                            // including steps that are then skipped for architecture.
                            System.Threading.Thread.Sleep(2000);

                            DeploymentStep step = s.Clone() as DeploymentStep;
                            step.LogFile = LogFile;
                            // A step tied to one architecture is marked NotRun and skipped,
                            // without any log line, on machines of any other architecture.
                            if (step.Architecture != DeploymentStep.RunArchitecture.All)
                            {
                                if (this.Machine.Architecture != step.Architecture)
                                {
                                    step.Result = DeploymentStep.RunCommandResult.NotRun;
                                    continue;
                                }
                            }

                            step.Command = this.BuildStepCommand(step.Command);
                            // When the password is non-empty, it is masked as ****** in the logged
                            // command, since substitution can put it into the text.
                            LogHelper.Log(LogFile, string.Format("STEP: {0}", string.IsNullOrEmpty(this.Machine.Password) ? step.Command : step.Command.Replace(this.Machine.Password, "******")));
                            step.Execute(this.Machine);

                            LogHelper.Log(LogFile, string.Format("{0}", step.Output == null ? string.Empty : step.Output.ToString()));
                            if (step.Result == DeploymentStep.RunCommandResult.Success)
                            {
                                LogHelper.Log(LogFile, string.Format("Result: Passed"));

                                // After a passing step flagged WaitMachineActive, IsActive is
                                // checked. An inactive machine is logged as an error, but the step
                                // still counts as passed and the action continues.
                                if (step.WaitMachineActive)
                                {
                                    if (!this.Machine.IsActive())
                                    {
                                        LogHelper.Error(LogFile, string.Format("Machine {0} is not actived.", Machine.Name));
                                    }
                                }
                            }
                            else if (step.Result == DeploymentStep.RunCommandResult.Fail)
                            {
                                // Try marks a step whose failure is logged and ignored. Without
                                // it, the action fails and the break skips its remaining steps.
                                if (step.Try)
                                {
                                    LogHelper.Log(LogFile, string.Format("Result: Failed, but Ignored"));

                                    if (step.WaitMachineActive)
                                    {
                                        if (!this.Machine.IsActive())
                                        {
                                            LogHelper.Error(LogFile, string.Format("Machine {0} is not actived.", Machine.Name));
                                        }
                                    }
                                }
                                else
                                {
                                    LogHelper.Log(LogFile, string.Format("Result: Failed"));
                                    action.Result = DeploymentAction.ActionResult.Fail;
                                    break;
                                }
                            }
                        }
                        // An action that reaches here without a failed step is marked Pass, even
                        // if some of its steps were NotRun for architecture.
                        if (action.Result == DeploymentAction.ActionResult.Fail)
                        {
                            LogHelper.Log(LogFile, string.Format("ACTION: {0} Failed", action.Name));
                            this.Result = DeploymentRun.RunResult.Fail;
                        }
                        else
                        {
                            action.Result = DeploymentAction.ActionResult.Pass;
                            LogHelper.Log(LogFile, string.Format("ACTION: {0} Passed", action.Name));
                        }
                    }
                }
                if (this.Result != DeploymentRun.RunResult.Fail)
                {
                    this.Result = DeploymentRun.RunResult.Pass;
                }
            }
            catch (Exception ex)
            {
                // An exception ends the run early, so later actions are skipped and Result is not
                // set to Pass on this path.
                LogHelper.Log(LogFile, string.Format("*****Exception: {0} ******", ex.Message));
            }
            finally
            {
                if (this.Result == DeploymentRun.RunResult.Fail)
                    LogHelper.Log(LogFile, string.Format("RUN: {0} Failed", this.CurrentRun.Name));
                else if (this.Result == DeploymentRun.RunResult.Pass)
                    LogHelper.Log(LogFile, string.Format("RUN: {0} Passed", this.CurrentRun.Name));
                else
                    LogHelper.Log(LogFile, string.Format("RUN: {0} Not Run", this.CurrentRun.Name));

                // Disconnecting in finally closes any SSH session held by the machine even after
                // an exception.
                if (this.Machine.SSH != null)
                {
                    SSHHelper.Disconnect(this.Machine.SSH);
                }
            }
        }
    }
}
