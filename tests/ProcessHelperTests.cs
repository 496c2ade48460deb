using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Octopus.Tests
{
    public class ProcessHelperTests
    {
        [Fact]
        public void ExecuteGivesExitCodeAndOutput()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string output;

            Assert.Equal(3, ProcessHelper.Execute("/bin/sh", folder, "-c \"pwd; echo err >&2; exit 3\"", out output));
            Assert.Equal(folder + "\n" + Environment.NewLine + "err\n" + Environment.NewLine, output);
            Assert.Throws<Exception>(() => ProcessHelper.Execute("no-such-program", null, string.Empty, out output));
            // More output than a pipe holds.
            Thread big = new Thread(() => ProcessHelper.Execute("seq", null, "20000", out output));
            big.Start();
            Assert.True(big.Join(60000));
            Assert.EndsWith("\n20000\n" + Environment.NewLine + Environment.NewLine, output);
        }

        [Fact]
        public void LaunchedProcessIsFoundAndKilled()
        {
            // Under Mono a script's process is named by its interpreter's full path: here a copy of sh.
            string name = Path.Combine(Path.GetTempPath(), "octopus" + new Random().Next(100000));
            File.Copy("/bin/sh", name);
            string script = name + ".sh";
            File.WriteAllText(script, string.Format("#!{0}\nsleep 60\n", name));
            string output;
            ProcessHelper.Execute("chmod", null, "+x " + script, out output);

            Process p = ProcessHelper.Launch(script);
            // The name is the interpreter's only once the new process has loaded it.
            Thread.Sleep(1000);
            Assert.True(ProcessHelper.IsLaunched(name));
            ProcessHelper.Kill(name);

            Assert.True(p.HasExited);
            Assert.False(ProcessHelper.IsLaunched(name));
        }
    }
}
