/*
 * Tests deployments end to end through Program.Main: machine placeholders are filled per machine,
 * passwords are masked, Linux machines run over SSH, a failed SSH login fails only its own
 * machine, and no arguments gives 1.
 */
using System.Collections.Generic;
using Xunit;

namespace Octopus.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void DeploysEachWindowsMachineIntoItsOwnLog()
        {
            List<DeploymentMachine> machines = new List<DeploymentMachine> { Deployments.Machine("W1", "Windows", "ann", "pw1"), Deployments.Machine("W2", "Windows", "bob", "pw2") };
            // The STEP line keeps $((6*7)) as written while the output shows 42, so placeholders
            // are replaced before the command runs and the shell expands the arithmetic.
            Dictionary<string, string> logs = Deployments.Start(machines, Deployments.Action("A", Deployments.Step("true {%MACHINEPASSWORD%} && echo {%MACHINENAME%} {%MACHINEDOMAIN%} {%MACHINEUSERNAME%} {%MACHINEIP%} $((6*7))")));

            Assert.Contains("STEP: true ****** && echo W1 WORKGROUP ann 127.0.0.1 $((6*7))", logs["W1"]);
            Assert.Contains(" W1 WORKGROUP ann 127.0.0.1 42\n", logs["W1"]);
            Assert.Contains("STEP: true ****** && echo W2 WORKGROUP bob 127.0.0.1 $((6*7))", logs["W2"]);
            // Neither pw1 nor pw2 may appear anywhere, which checks that the password is masked as
            // ******.
            Assert.DoesNotContain("pw", logs["W1"] + logs["W2"]);
        }

        [Fact]
        public void DeploysLinuxMachinesOverSSH()
        {
            // The wrong password makes the connection in GetDeploymentMachineInfo fail, which only
            // prints to the console and leaves SSH null; its step then throws "not connected",
            // failing L2's run alone.
            List<DeploymentMachine> machines = new List<DeploymentMachine> { Deployments.Machine("L1", "Linux", "deploy", "deploy"), Deployments.Machine("L2", "Linux", "deploy", "wrong"), Deployments.Machine("W", "Windows", "ann", "pw") };
            Dictionary<string, string> logs = Deployments.Start(machines, Deployments.Action("A", Deployments.Step("whoami")));

            // Expecting X64 requires uname -m on the test host to print text containing 64.
            Assert.Contains("Operation System: Linux, Architecture: X64", logs["L1"]);
            Assert.Contains(" deploy\n", logs["L1"]);
            Assert.Contains("RUN: R Passed", logs["L1"]);
            Assert.Contains("ERROR: Machine L2 is not connected over SSH.", logs["L2"]);
            Assert.Contains("RUN: R Failed", logs["L2"]);
            Assert.Contains("RUN: R Passed", logs["W"]);
        }

        [Fact]
        public void WithoutDeploymentFilePrintsUsage()
        {
            Assert.Equal(1, Program.Main(new string[0]));
        }
    }
}
