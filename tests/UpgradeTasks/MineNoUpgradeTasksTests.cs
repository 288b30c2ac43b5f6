/*
 * Tests CliArguments parsing directly, then runs MineNo.UpgradeTasks.exe with various arguments
 * and checks exit status and output. A silent BeforeUpgrade exits 0, an unknown or missing action
 * exits 255 (-1), and a working directory that does not exist exits 254 (-2).
 */
using MineNo.UpgradeTasks;
using Xunit;

namespace Telvonex.Tests.UpgradeTasks
{
    public class MineNoUpgradeTasksTests
    {
        [Fact]
        public void CliArgumentsParseActionFlagsAndNamedValues()
        {
            // Index 4 holds an empty string, and "wd" is given twice.
            var arguments = new CliArguments(new[] { "StageSecureEntryUpgrade", "/silent", "wd=a=b", "wd=c", "" });

            Assert.True(arguments.TryGetAt(0, out var action));
            Assert.Equal("StageSecureEntryUpgrade", action);
            // An empty argument counts as absent, the same as an index past the end.
            Assert.False(arguments.TryGetAt(4, out _));
            Assert.False(arguments.TryGetAt(5, out _));
            Assert.True(arguments.HasArgument("/silent"));
            // Flag matching is case-sensitive.
            Assert.False(arguments.HasArgument("/Silent"));
            // The first "wd" wins, and "a=b" is cut at the second '=', leaving "a".
            Assert.Equal("a", arguments.GetNamedValueOrDefault("wd"));
            Assert.Equal("x", arguments.GetNamedValueOrDefault("dd", "x"));
        }

        [Fact]
        public void SilentBeforeUpgradeRunsItsStepAndExitsWithZero()
        {
            var exitCode = ProgramRunner.Run("MineNo.UpgradeTasks.exe", "BeforeUpgrade /silent", out var output);

            Assert.Equal(0, exitCode);
            Assert.Contains("Running action: 'Handling running processes'", output);
        }

        [Fact]
        public void MissingOrUnknownActionExitsWithMinusOne()
        {
            Assert.Equal(255, ProgramRunner.Run("MineNo.UpgradeTasks.exe", "Unknown /silent", out var output));
            Assert.Contains("Unsupported action: Unknown", output);
            // No action at all fails the same way as an unknown one.
            Assert.Equal(255, ProgramRunner.Run("MineNo.UpgradeTasks.exe", string.Empty, out _));
        }

        [Fact]
        public void StagingWithAMissingWorkingDirectoryFailsWithMinusTwo()
        {
            var exitCode = ProgramRunner.Run("MineNo.UpgradeTasks.exe", "StageSecureEntryUpgrade /silent wd=/nonexistent dd=/tmp", out var output);

            Assert.Equal(254, exitCode);
            Assert.Contains("Working directory: '/nonexistent' doesn't exist", output);
        }
    }
}
