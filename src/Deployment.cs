/*
 * Starts one thread per machine in the deployment run, each running a Run against a clone of that
 * machine, then blocks until every thread has finished. All Runs share the same DeploymentRun and
 * Parameters list, but each gets its own machine copy and log file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Octopus
{
    public class Deployment
    {
        public DeploymentRun DeployRun { get; set; }
        public List<Parameter> Parameters { get; set; }
        public string LogPath { get; set; }

        public void DoDeployment()
        {
            List<Thread> runs = new List<Thread>();
            foreach (DeploymentMachine m in this.DeployRun.Machines)
            {
                DeploymentMachine machine = m.Clone() as DeploymentMachine;
                machine.GetDeploymentMachineInfo();

                Run r = new Run();
                r.Machine = machine;
                r.CurrentRun = this.DeployRun;
                r.Parameters = this.Parameters;
                // The log file is LogPath\RunName-MachineName-timestamp.log, with the UTC time
                // formatted yyyy-MM-dd_HH-mm-ss.
                r.LogFile = string.Format("{0}\\{1}-{2}-{3}.log", this.LogPath, this.DeployRun.Name, m.Name, DateTime.UtcNow.ToString("yyyy-MM-dd_HH-mm-ss"));
                Thread t = new Thread(new ThreadStart(r.DoRun));
                t.Priority = ThreadPriority.AboveNormal;
                t.Start();
                runs.Add(t);
            }
            foreach (Thread t in runs)
            {
                t.Join();
            }
        }
    }
}
