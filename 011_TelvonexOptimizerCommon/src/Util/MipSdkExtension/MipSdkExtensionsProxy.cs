using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using Telvonex.LoggerRegistryConfig;
using Telvonex.MipSdkExtensions.Definitions;

namespace Telvonex.OptimizerCommon.Util.MipSdkExtension
{
    /// <summary>
    /// Starts one Telvonex.MipSdkExtensions.exe (found beside this assembly) per user SID and hands
    /// out the IPC proxy to it. Each helper gets its own channel and watches this process, so it
    /// exits with it.
    /// </summary>
    [Localizable(false)]
    public static class MipSdkExtensionsProxy
    {
        private const string ExeName = "Telvonex.MipSdkExtensions.exe";

        private static readonly object sync = new object();
        private static readonly Dictionary<string, (Process Process, IMipSdkExtensions Extensions)> instances =
            new Dictionary<string, (Process, IMipSdkExtensions)>();

        /// <summary>
        /// True while a helper for the user runs.
        /// </summary>
        public static bool IsInitialized(string userSid)
        {
            lock (sync)
            {
                return instances.TryGetValue(userSid, out var instance) && !instance.Process.HasExited;
            }
        }

        /// <summary>
        /// The user's helper, started first when none runs. It answers as soon as the task ends.
        /// </summary>
        public static Task<IMipSdkExtensions> InitAsync(string userSid)
        {
            return Task.Run(() => Init(userSid));
        }

        /// <summary>
        /// The proxy of the user's helper; throws InvalidOperationException when none was started.
        /// A helper that has exited since answers with a RemotingException.
        /// </summary>
        public static IMipSdkExtensions GetInstance(string userSid)
        {
            lock (sync)
            {
                if (!instances.TryGetValue(userSid, out var instance))
                {
                    throw new InvalidOperationException($"No MIP SDK extensions started for user {userSid}");
                }
                return instance.Extensions;
            }
        }

        public static void Close(string userSid)
        {
            lock (sync)
            {
                if (instances.TryGetValue(userSid, out var instance))
                {
                    instances.Remove(userSid);
                    Exit(instance.Extensions);
                }
            }
        }

        public static void CloseAll()
        {
            lock (sync)
            {
                foreach (var userSid in instances.Keys.ToList())
                {
                    Close(userSid);
                }
            }
        }

        private static IMipSdkExtensions Init(string userSid)
        {
            lock (sync)
            {
                if (instances.TryGetValue(userSid, out var running))
                {
                    if (!running.Process.HasExited)
                    {
                        return running.Extensions;
                    }
                    instances.Remove(userSid);
                }

                // Arguments: the communication port, then this process's id (the helper's parent).
                var communicationPort = Guid.NewGuid().ToString();
                var directory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                var startInfo = new ProcessStartInfo(Path.Combine(directory, ExeName),
                    $"{communicationPort} {Process.GetCurrentProcess().Id}")
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                };

                Log.Debug("Starting MIP SDK extensions process for user " + userSid);
                var process = Process.Start(startInfo);

                // The helper writes the started line once its channel listens; it ends its output
                // without it when it fails to start.
                string line;
                do
                {
                    line = process.StandardOutput.ReadLine();
                }
                while (line != null && line != Constants.CommunicationsStartedMessage);

                if (line == null)
                {
                    process.WaitForExit();
                    throw new InvalidOperationException($"{ExeName} ended before its channel was open. Exit code: {process.ExitCode}");
                }

                // The rest of the helper's output is read so it never blocks on a full pipe.
                Task.Run(() =>
                {
                    while (process.StandardOutput.ReadLine() != null)
                    {
                    }
                });

                var extensions = new MipSdkExtensionsIpcCommunicator(communicationPort).SetupClient();
                instances[userSid] = (process, extensions);
                return extensions;
            }
        }

        private static void Exit(IMipSdkExtensions extensions)
        {
            try
            {
                extensions.Exit();
            }
            catch (RemotingException)
            {
                // The helper is gone already.
            }
            catch (Exception ex)
            {
                Log.Warn("Could not exit MIP SDK extensions process: " + ex.Message);
            }
        }
    }
}
