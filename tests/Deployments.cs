/*
 * Builds machines, steps and actions for the tests, writes them as a Deployment file in a fresh
 * temp folder and runs Program.Main on it. Start then matches each machine's log by the file name
 * prefix R-name-, so machine names in one call must be distinct.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Xunit;

namespace Octopus.Tests
{
    /// <summary>
    /// Builds deployments for the tests and runs them through Program, as a user would.
    /// </summary>
    public class Deployments
    {
        public static DeploymentMachine Machine(string name, string operationSystem, string username, string password)
        {
            return new DeploymentMachine { Name = name, IP = "127.0.0.1", Username = username, Password = password, Domain = "WORKGROUP", OperationSystem = operationSystem };
        }

        public static DeploymentStep Step(string command)
        {
            // IsEnabled is set because its default of false marks a step disabled, and RunTests
            // expects disabled steps not to run.
            return new DeploymentStep { Command = command, IsEnabled = true };
        }

        public static DeploymentAction Action(string name, params DeploymentStep[] steps)
        {
            return new DeploymentAction { Name = name, ActionSteps = steps.ToList() };
        }

        /// <summary>
        /// Writes the deployment file, starts Program on it and returns each machine's log by name.
        /// </summary>
        public static Dictionary<string, string> Start(List<DeploymentMachine> machines, params DeploymentAction[] actions)
        {
            // A GUID folder per call keeps repeated runs from sharing logs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            Deployment deployment = new Deployment { LogPath = Path.Combine(folder, "logs"), Parameters = new List<Parameter>() };
            deployment.DeployRun = new DeploymentRun { Name = "R", Machines = machines, Actions = actions.ToList() };
            string file = Path.Combine(folder, "deployment.xml");
            using (FileStream stream = File.Create(file))
            {
                new XmlSerializer(typeof(Deployment)).Serialize(stream, deployment);
            }
            // Main returns 0 whatever the run results are, and returns 1 only for a wrong argument
            // count.
            Assert.Equal(0, Program.Main(new[] { file }));
            string[] logs = Directory.GetFiles(deployment.LogPath);
            // Single throws when a machine has no log or several logs, which fails the calling
            // test.
            return machines.ToDictionary(m => m.Name, m => File.ReadAllText(logs.Single(l => Path.GetFileName(l).StartsWith("R-" + m.Name + "-"))));
        }
    }
}
