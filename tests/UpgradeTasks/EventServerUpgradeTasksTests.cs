/*
 * Runs the event server upgrade tool as a process and checks its exit codes and output for an
 * unknown action and for VerifyEnvironment.
 */
using Xunit;

namespace Telvonex.Tests.UpgradeTasks
{
    public class EventServerUpgradeTasksTests
    {
        [Fact]
        public void UnknownActionExitsWithMinusOne()
        {
            var exitCode = ProgramRunner.Run("Telvonex.EventServer.UpgradeTasks.exe", "Unknown /silent", out var output);

            // 255 is the -1 exit code, of which the process exit status keeps only the low eight
            // bits.
            Assert.Equal(255, exitCode);
            Assert.Contains("Unsupported action: Unknown", output);
        }

        [Fact]
        public void VerifyEnvironmentEndsInItsErrorPathWhereServicesCannotBeQueried()
        {
            var exitCode = ProgramRunner.Run("Telvonex.EventServer.UpgradeTasks.exe", "VerifyEnvironment /silent", out var output);

            // 254 is -2 kept to its low eight bits.
            Assert.Equal(254, exitCode);
            Assert.Contains("Verifying environment", output);
        }
    }
}
