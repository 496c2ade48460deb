using System.Collections.Generic;

namespace Octopus
{
    /// <summary>
    /// A run: the machines it deploys to and the actions each of them goes through.
    /// </summary>
    public class DeploymentRun
    {
        public enum RunResult
        {
            NotRun,
            Pass,
            Fail
        }

        public string Name { get; set; }
        public List<DeploymentMachine> Machines { get; set; }
        public List<DeploymentAction> Actions { get; set; }
    }
}
