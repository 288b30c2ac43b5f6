/*
 * Runs the extensions helper executable the way the event server starts it through
 * MipSdkExtensionsProxy, then checks what it writes and when it exits. The constructor loads the
 * event server site and points TELVONEX_SITE at that site's file, so every helper started
 * afterwards reads the same site. Dispose closes all proxied helpers and restores the earlier
 * variable value. Connect does the challenge-response login that comes before any other call. The
 * tests then register a message dictionary, write audit entries into the site's audit.log, check
 * the refusals, and check that a helper exits once its parent process is gone.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using Newtonsoft.Json.Linq;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.MipSdkExtensions.Definitions.Security;
using Telvonex.OptimizerCommon.Util.MipSdkExtension;
using VideoOS.Platform;
using Xunit;

namespace Telvonex.Tests.EventServer
{
    /// <summary>
    /// Telvonex.MipSdkExtensions.exe as the event server starts it (MipSdkExtensionsProxy), on the site of the event
    /// server tests; the helper reads the same site (TELVONEX_SITE) and writes the site's audit log.
    /// </summary>
    [Collection("VideoOS site")]
    public class MipSdkExtensionsTests : IDisposable
    {
        /// <summary>
        /// SID that starts the helper and is also the auditing user; the refusal test uses a second
        /// SID to check a user who did not connect.
        /// </summary>
        private const string UserSid = "S-1-5-21-7001";
        /// <summary>
        /// Read when the field is initialized, which is before the constructor overwrites the
        /// variable, so Dispose can put the earlier value back.
        /// </summary>
        private readonly string previousSite = Environment.GetEnvironmentVariable("TELVONEX_SITE");

        public MipSdkExtensionsTests()
        {
            // The site must be loaded before its FilePath is read. The variable must be set before
            // any helper is started, because the helper reads the site from it.
            EventServerSite.Load();
            Environment.SetEnvironmentVariable("TELVONEX_SITE", EventServerSite.FilePath);
        }

        public void Dispose()
        {
            // Closes helpers that a failed test left open, so none of them carries over into the
            // next test.
            MipSdkExtensionsProxy.CloseAll();
            Environment.SetEnvironmentVariable("TELVONEX_SITE", previousSite);
        }

        private static IMipSdkExtensions Connect(string userSid)
        {
            // Blocks on the task. The proxy starts or reaches the helper that belongs to this SID.
            var extensions = MipSdkExtensionsProxy.InitAsync(userSid).Result;
            var challenges = new ChallengeResponseService();
            var challenge = challenges.CreateChallenge();
            // The token is encrypted with StringEncryptor. The expiry is one hour ahead, which is
            // longer than the test runs.
            var loginInfo = new LoginInfo(EnvironmentManager.Instance.MasterSite.ServerId.Uri, userSid, "operator",
                new StringEncryptor().Encrypt("TOKEN#operator"), DateTime.UtcNow.AddHours(1), false);
            // The helper answers the challenge in its Connect reply. That reply is checked by the
            // same ChallengeResponseService instance that created the challenge.
            challenges.VerifyResponse(challenge, extensions.Connect(loginInfo, challenge));
            return extensions;
        }

        /// <summary>
        /// One message, DoorUnlocked. Its template placeholder {door} is filled from the dictionary
        /// Door builds. For example, "Main door" gives "Door Main door unlocked".
        /// </summary>
        private static SerializableDictionary<string, SerializableLogMessage> Messages()
        {
            return new SerializableDictionary<string, SerializableLogMessage>(new Dictionary<string, SerializableLogMessage>
            {
                ["DoorUnlocked"] = new SerializableLogMessage("DoorUnlocked", "ExternalComponents", "Door {door} unlocked", "Audit", "Info", "Success", Kind.Server)
            });
        }

        /// <summary>
        /// Parameter dictionary with the single key "door", matching the placeholder in Messages.
        /// </summary>
        private static SerializableDictionary<string, string> Door(string name)
        {
            return new SerializableDictionary<string, string>(new Dictionary<string, string> { ["door"] = name });
        }

        [Fact]
        public void AuditEntryIsWrittenThroughTheHelperUntilItExits()
        {
            var extensions = Connect(UserSid);
            // "Connected" shows that the login in Connect was accepted.
            Assert.Equal("Connected", extensions.Status);

            // Registration has to come before AuditEntry; the second test shows the entry is
            // refused without it.
            extensions.AuditRegisterDictionary("en-US", "1.0", "Telvonex", "SecureEntry", Messages(), "AccessControl");
            extensions.AuditEntry(UserSid, "Telvonex", "SecureEntry", "DoorUnlocked", new Item(EnvironmentManager.Instance.MasterSite, "Secure Entry"), Door("Main door"), "Granted");

            // The log holds one JSON object per line. Last takes the newest DoorUnlocked entry,
            // because the file can also hold entries from earlier tests.
            var entries = File.ReadAllLines(Path.Combine(EventServerSite.Folder, "audit.log")).Select(JObject.Parse).ToList();
            var entry = entries.Last(e => (string)e["messageId"] == "DoorUnlocked");
            Assert.Equal("Door Main door unlocked", (string)entry["message"]);
            Assert.Equal("Secure Entry", (string)entry["relatedObject"]["name"]);
            Assert.Equal("Granted", (string)entry["permissionState"]);

            MipSdkExtensionsProxy.Close(UserSid);
            Assert.False(MipSdkExtensionsProxy.IsInitialized(UserSid));
            // After Close, a call through the remote object should throw RemotingException once
            // the helper has exited. A null from WaitUntilGone fails IsType.
            Assert.IsType<RemotingException>(WaitUntilGone(extensions));
        }

        /// <summary>What calling the helper throws once it has exited (null if it still answers after 10 seconds).</summary>
        private static Exception WaitUntilGone(IMipSdkExtensions extensions)
        {
            // 50 tries with 200 ms between them, about 10 seconds in all.
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    // Reading Status is a remote call; any exception it throws counts as the
                    // helper being gone.
                    var status = extensions.Status;
                }
                catch (Exception ex)
                {
                    return ex;
                }
                System.Threading.Thread.Sleep(200);
            }
            return null;
        }

        [Fact]
        public void AuditEntryIsRefusedBeforeRegistrationAndForAnotherUser()
        {
            var extensions = Connect(UserSid);

            // Without a registered dictionary, the helper refuses with a message that names
            // AuditRegisterDictionary.
            var unregistered = Assert.Throws<InvalidOperationException>(() =>
                extensions.AuditEntry(UserSid, "Telvonex", "SecureEntry", "DoorUnlocked", null, Door("Main door"), "Granted"));
            Assert.Contains("AuditRegisterDictionary", unregistered.Message);

            extensions.AuditRegisterDictionary("en-US", "1.0", "Telvonex", "SecureEntry", Messages(), "AccessControl");
            // After registration, a SID other than the connected one still gets
            // NotImplementedException. The refusal therefore depends on the user, not on
            // registration.
            Assert.Throws<NotImplementedException>(() =>
                extensions.AuditEntry("S-1-5-21-9999", "Telvonex", "SecureEntry", "DoorUnlocked", null, Door("Main door"), "Granted"));
        }

        [Fact]
        public void HelperExitsWithItsParent()
        {
            // A process whose lifetime the test controls, used as the helper's parent.
            var parent = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            var helperPath = Path.Combine(Path.GetDirectoryName(typeof(MipSdkExtensionsProxy).Assembly.Location), "Telvonex.MipSdkExtensions.exe");
            // Started directly with a new GUID and the parent's process id as arguments. Standard
            // output is redirected so the startup line can be read.
            var helper = Process.Start(new ProcessStartInfo(helperPath, Guid.NewGuid() + " " + parent.Id) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // The startup line shows the helper is running before its parent is killed.
                Assert.Equal(Constants.CommunicationsStartedMessage, helper.StandardOutput.ReadLine());

                parent.Kill();
                // Reaped, so that the parent is gone for the helper too and not left as a zombie.
                parent.WaitForExit();

                // The helper gets up to 60 seconds to notice that its parent is gone, and it must
                // exit with the success code.
                Assert.True(helper.WaitForExit(60000));
                Assert.Equal(Constants.ExitCodeSuccess, helper.ExitCode);
            }
            finally
            {
                // Kills a helper that outlived a failed assertion so that it does not keep
                // running.
                if (!helper.HasExited)
                {
                    helper.Kill();
                }
            }
        }
    }
}
