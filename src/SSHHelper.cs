using System.Text;
using Renci.SshNet;

namespace Octopus
{
    public class SSHHelper
    {
        /// <summary>
        /// Returns a client connected to the machine with a password.
        /// </summary>
        public static SshClient Connect(string ip, string username, string password)
        {
            SshClient client = new SshClient(ip, username, password);
            client.Connect();
            return client;
        }

        /// <summary>
        /// Runs the command and returns its exit status. Output is stdout then stderr, each
        /// followed by a newline, as ProcessHelper.Execute gives them.
        /// </summary>
        public static int Execute(SshClient client, string command, out string output)
        {
            SshCommand cmd = client.RunCommand(command);
            StringBuilder s = new StringBuilder();
            s.AppendLine(cmd.Result);
            s.AppendLine(cmd.Error);
            output = s.ToString();
            return cmd.ExitStatus ?? -1;
        }

        public static void Disconnect(SshClient client)
        {
            client.Disconnect();
            client.Dispose();
        }
    }
}
