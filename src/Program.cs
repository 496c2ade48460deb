using System;
using System.IO;
using System.Xml.Serialization;

namespace Octopus
{
    public class Program
    {
        /// <summary>
        /// Reads a deployment from the XML file given as the only argument and deploys it.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: Octopus.exe <deployment file>");
                return 1;
            }
            Deployment deployment;
            using (FileStream stream = File.OpenRead(args[0]))
            {
                deployment = new XmlSerializer(typeof(Deployment)).Deserialize(stream) as Deployment;
            }
            Directory.CreateDirectory(deployment.LogPath);
            deployment.DoDeployment();
            return 0;
        }
    }
}
