using Xunit;

namespace Octopus.Tests
{
    public class DeploymentMachineTests
    {
        [Fact]
        public void IsActiveConnectsLinuxMachineAgain()
        {
            DeploymentMachine machine = Deployments.Machine("L", "Linux", "deploy", "deploy");
            machine.GetDeploymentMachineInfo();
            // Drop the session so IsActive must open it again before it can return true.
            machine.SSH.Disconnect();

            Assert.True(machine.IsActive());
            Assert.True(machine.SSH.IsConnected);
            SSHHelper.Disconnect(machine.SSH);
        }
    }
}
