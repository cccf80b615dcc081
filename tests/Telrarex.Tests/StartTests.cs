using System.Diagnostics;
using System.IO;
using Xunit;

namespace Telrarex.Tests
{
    // The start as the README gives it: acad.exe loads the add-in, runs the script and unloads it.
    public class StartTests
    {
        [Fact]
        public void HostLoadsTheAddInAnswersCommandsAndUnloadsWithoutFailure()
        {
            var dir = Path.GetDirectoryName(typeof(StartTests).Assembly.Location);
            var script = Path.Combine(Path.GetTempPath(), "telrarex-start.txt");
            File.WriteAllText(script, "sibNodeMark\n10,10\n\n");
            var psi = new ProcessStartInfo("mono", "acad.exe Telrarex.dll \"" + script + "\"")
            {
                WorkingDirectory = dir, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
            };
            psi.EnvironmentVariables["XDG_CONFIG_HOME"] = Path.Combine(Path.GetTempPath(), "telrarex-start-home");
            using (var p = Process.Start(psi))
            {
                p.StandardOutput.ReadToEnd();
                var errors = p.StandardError.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                Assert.Contains("SPDS Extension loaded.", errors);
                Assert.DoesNotContain("failed", errors);
                Assert.DoesNotContain("Exception", errors);
            }
        }
    }
}
