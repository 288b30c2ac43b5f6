/*
 * Checks how UpgradeService decides on an upgrade. A test program with a chosen file version is
 * compiled into the service's installer path, and the registry's CurrentVersion is set to 4.5.0.0.
 * The constructor saves and clears any real installer and registry value, and Dispose puts them
 * back. Because xUnit creates a new instance for each test, every test starts with no installer
 * and the same installed version.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using Microsoft.CSharp;
using Microsoft.Win32;
using Telvonex.OptimizerService.ProcessUtil;
using Xunit;

namespace Telvonex.Tests.Service
{
    /// <summary>
    /// The upgrade decision: an installer staged where the service looks is compared with the
    /// installed version the settings hold.
    /// </summary>
    public class UpgradeServiceTests : IDisposable
    {
        private const string SettingsKey = @"SOFTWARE\Telvonex Communications\TELVONEX Optimizer for Milestone XProtect";

        /// <summary>
        /// The path is read from the service's private static field, so the test stages the file
        /// exactly where the service looks.
        /// </summary>
        private readonly string installerFile = (string)typeof(UpgradeService)
            .GetField("OptimizerInstallerFile", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        private readonly string savedInstaller = Path.GetTempFileName();
        private readonly bool hadInstaller;
        private readonly object savedVersion;

        /// <summary>
        /// Moves any existing installer aside first, so AMissingInstallerDoesNothing really sees
        /// none.
        /// </summary>
        public UpgradeServiceTests()
        {
            hadInstaller = File.Exists(installerFile);
            if (hadInstaller)
            {
                File.Copy(installerFile, savedInstaller, true);
                File.Delete(installerFile);
            }
            using (var key = Registry.LocalMachine.CreateSubKey(SettingsKey))
            {
                savedVersion = key.GetValue("CurrentVersion");
                key.SetValue("CurrentVersion", "4.5.0.0");
            }
        }

        /// <summary>
        /// Restores the state from before the test: the staged file is removed, any saved installer
        /// is copied back, and the registry value is restored, or removed if there was none.
        /// </summary>
        public void Dispose()
        {
            File.Delete(installerFile);
            if (hadInstaller)
            {
                File.Copy(savedInstaller, installerFile);
            }
            File.Delete(savedInstaller);
            using (var key = Registry.LocalMachine.CreateSubKey(SettingsKey))
            {
                // Passing false means no exception is thrown if the value is already absent.
                if (savedVersion == null) key.DeleteValue("CurrentVersion", false);
                else key.SetValue("CurrentVersion", savedVersion);
            }
        }

        /// <summary>
        /// Stages an unsigned program whose file version is the one given.
        /// </summary>
        private void StageInstaller(string fileVersion)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(installerFile));
            // The assembly attribute sets the compiled file's version, which the service reads as
            // SetupVersion. Main is needed because an executable is generated.
            var source = $"[assembly: System.Reflection.AssemblyFileVersion(\"{fileVersion}\")]" +
                "[assembly: System.Reflection.AssemblyProduct(\"TELVONEX Optimizer\")] class Setup { static void Main() { } }";
            var result = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = installerFile }, source);
            // A compile failure shows up here rather than as a misleading assertion in the test.
            Assert.False(result.Errors.HasErrors);
        }

        [Fact]
        public void AnOlderStagedInstallerIsLeftAlone()
        {
            StageInstaller("4.4.0.0");
            var upgradeService = new UpgradeService();

            Assert.True(upgradeService.IsInstallerAvailable);
            Assert.Equal(new Version(4, 4, 0, 0), upgradeService.SetupVersion);
            // The service reports an older installer as neither up to date nor an upgrade.
            Assert.False(upgradeService.IsUpToDate);
            Assert.False(upgradeService.IsUpgradeAvailable);
        }

        [Fact]
        public void ANewerStagedInstallerIsTakenUpToTheSignatureCheckWhichRefusesItUnsigned()
        {
            StageInstaller("4.6.0.0");
            var upgradeService = new UpgradeService();

            Assert.True(upgradeService.IsUpgradeAvailable);
            // Install refuses the unsigned file with this exact message, so the installer never
            // starts.
            var error = Assert.Throws<Exception>(() => upgradeService.Install());
            Assert.Equal("Installer signature not valid", error.Message);
            Assert.False(upgradeService.IsInstallerRunning);
        }

        [Fact]
        public void AMissingInstallerDoesNothing()
        {
            var upgradeService = new UpgradeService();

            Assert.False(upgradeService.IsInstallerAvailable);
            // With no file present, the version reads back as an empty Version (0.0).
            Assert.Equal(new Version(), upgradeService.SetupVersion);
            Assert.False(upgradeService.IsUpgradeAvailable);
        }
    }
}
