using System;
using System.IO;
using Microsoft.Win32;
using Telvonex.LoggerRegistryConfig;
using Xunit;

namespace Telvonex.Tests.Logging
{
    public class LogTests
    {
        [Fact]
        public void LogWritesThroughARegistryLogWriterToTheFileItsSettingsName()
        {
            var name = "TelvonexTests" + Guid.NewGuid().ToString("N");
            var file = Path.Combine(Path.GetTempPath(), name + ".log");
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryLogWriter.RegistryPath + name))
            {
                key.SetValue("Path", file);
                key.SetValue("Enabled", 1, RegistryValueKind.DWord);
            }

            try
            {
                Log.Init(name, "Telvonex tests");
                Log.Info("Started {0}", 42);
                Log.Error("Failed", new InvalidOperationException("boom"));

                var text = File.ReadAllText(file);
                Assert.Contains("[INFO] Started 42", text);
                Assert.Contains("[ERROR] Failed", text);
                Assert.Contains("boom", text);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(RegistryLogWriter.RegistryPath + name);
                File.Delete(file);
            }
        }

        [Fact]
        public void NothingIsWrittenWithoutSettingsThatEnableIt()
        {
            var name = "TelvonexTests" + Guid.NewGuid().ToString("N");
            var writer = new RegistryLogWriter(name, name);

            Assert.False(writer.Settings.IsEnable);
            var file = Path.Combine(Path.GetTempPath(), name + ".log");
            writer.Settings = new LogSettings(file, false);
            writer.Write(LogType.Error, "text");
            Assert.False(File.Exists(file));
        }
    }
}
