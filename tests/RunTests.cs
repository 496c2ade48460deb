/*
 * Drives Run directly with one X64 Windows machine and a temp log file, then checks the log for
 * the rules Run is expected to keep. These are nested parameter expansion, skipping of disabled
 * and other-architecture steps, ignored Try failures, stopping after a failure, and Fixed actions
 * that run regardless.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Octopus.Tests
{
    public class RunTests
    {
        private static string DoRun(Run r, params DeploymentAction[] actions)
        {
            // Architecture is set by hand rather than read from the machine, so the X86 step is
            // expected to be skipped.
            r.Machine = Deployments.Machine("M", "Windows", "ann", "pw");
            r.Machine.Architecture = DeploymentStep.RunArchitecture.X64;
            r.CurrentRun = new DeploymentRun { Name = "R", Actions = new List<DeploymentAction>(actions) };
            // GetTempFileName creates an empty file, so the returned text holds only this run's
            // lines.
            r.LogFile = Path.GetTempFileName();
            r.DoRun();
            return File.ReadAllText(r.LogFile);
        }

        [Fact]
        public void RunWhoseStepsAllPassIsPassed()
        {
            Run r = new Run { Parameters = new List<Parameter>() };
            string log = DoRun(r, Deployments.Action("A", Deployments.Step("echo ok")));

            Assert.Contains("RUN: R Passed", log);
        }

        [Fact]
        public void StepsAndActionsFollowTheRules()
        {
            DeploymentStep disabled = Deployments.Step("echo disabled-ran");
            disabled.IsEnabled = false;
            DeploymentStep x86 = Deployments.Step("echo x86-ran");
            x86.Architecture = DeploymentStep.RunArchitecture.X86;
            DeploymentStep tried = Deployments.Step("exit 1");
            tried.Try = true;
            DeploymentStep wait = Deployments.Step("true");
            wait.WaitMachineActive = true;
            DeploymentAction fixedAction = Deployments.Action("Fixed", Deployments.Step("echo fixed-ran"), Deployments.Step("echo {%MISSING%}"));
            fixedAction.IsFixed = true;
            // The value of GREETING itself holds {%WHO%}, so "hello world" needs a second round of
            // substitution; DB+PASSWORD checks that a name containing + and a value containing $$
            // come through literally.
            Run r = new Run { Parameters = new List<Parameter> { new Parameter { Name = "GREETING", Value = "hello {%WHO%}" }, new Parameter { Name = "WHO", Value = "world" }, new Parameter { Name = "DB+PASSWORD", Value = "pa$$word" } } };
            string log = DoRun(r,
                Deployments.Action("First", Deployments.Step("echo {%GREETING%} {%DB+PASSWORD%}"), disabled, x86, tried, wait, Deployments.Step("exit 2"), Deployments.Step("echo after-fail-ran")),
                Deployments.Action("Second", Deployments.Step("echo second-ran")),
                fixedAction);

            Assert.Contains("STEP: echo hello world pa$$word", log);
            // Only the Try step's exit 1 is expected to be ignored, while the exit 2 step without
            // Try fails First.
            Assert.Contains("Result: Failed, but Ignored", log);
            Assert.Contains("ACTION: First Failed", log);
            // After First fails, Second is expected to be skipped, while the Fixed action still
            // runs.
            Assert.Contains("ACTION: Second Not Run, Ignored", log);
            Assert.Contains("fixed-ran", log);
            // The missing parameter is logged as an error, yet Fixed is still expected to pass.
            Assert.Contains("ERROR: Cannot find the parameter {%MISSING%}", log);
            Assert.Contains("ACTION: Fixed Passed", log);
            Assert.Contains("RUN: R Failed", log);
            // None of these may appear: the disabled step, the X86 step on an X64 machine, the
            // step after the failure, the skipped action, and the message for a machine that did
            // not answer.
            foreach (string text in new[] { "disabled-ran", "x86-ran", "after-fail-ran", "second-ran", "is not actived" })
            {
                Assert.DoesNotContain(text, log);
            }
        }
    }
}
