using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Xml.Serialization;
using Renci.SshNet;

namespace Octopus
{
    /// <summary>
    /// A machine of a run: "Windows" machines are reached by commands run on this computer,
    /// "Linux" machines over SSH.
    /// </summary>
    public class DeploymentMachine : ICloneable
    {
        public string Name { get; set; }
        public string IP { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
        public string OperationSystem { get; set; }
        public DeploymentStep.RunArchitecture Architecture { get; set; }

        [XmlIgnore]
        public SshClient SSH { get; set; }

        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Reads the architecture: over SSH with uname -m for a Linux machine, whose client is kept
        /// in SSH, else through WMI. On failure the reason goes to the console and nothing throws.
        /// </summary>
        public void GetDeploymentMachineInfo()
        {
            try
            {
                string output;
                if (this.OperationSystem == "Linux")
                {
                    this.SSH = SSHHelper.Connect(this.IP, this.Username, this.Password);
                    SSHHelper.Execute(this.SSH, "uname -m", out output);
                    this.Architecture = output.Contains("64") ? DeploymentStep.RunArchitecture.X64 : DeploymentStep.RunArchitecture.X86;
                }
                else
                {
                    string arguments = string.Format("/node:{0} /user:{1}\\{2} /password:{3} os get OSArchitecture /value", this.IP, this.Domain, this.Username, this.Password);
                    if (ProcessHelper.Execute("wmic", null, arguments, out output) != 0)
                    {
                        throw new Exception(output.Trim());
                    }
                    if (output.Contains("64-bit"))
                    {
                        this.Architecture = DeploymentStep.RunArchitecture.X64;
                    }
                    else if (output.Contains("32-bit"))
                    {
                        this.Architecture = DeploymentStep.RunArchitecture.X86;
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Cannot read the information of machine {0}: {1}", this.Name, ex.Message);
            }
        }

        /// <summary>
        /// Waits until the machine answers a ping, 30 tries 10 seconds apart, and connects a Linux
        /// machine's SSH client again when it was disconnected. False when it never answers.
        /// </summary>
        public bool IsActive()
        {
            for (int i = 0; i < 30; i++)
            {
                try
                {
                    if (new Ping().Send(this.IP, 5000).Status == IPStatus.Success)
                    {
                        if (this.SSH != null && !this.SSH.IsConnected)
                        {
                            this.SSH.Connect();
                        }
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Machine {0} is not active yet: {1}", this.Name, ex.Message);
                }
                Thread.Sleep(10000);
            }
            return false;
        }
    }
}
