/*
 * Copies audit records received from the Secure Entry web service into the VMS audit log, writing
 * each one under the user who caused it. At construction it subscribes to the web client's
 * AuditLogsReceived event and, if any audit definitions exist, registers backup message
 * dictionaries with LogClient. InitUserSessionAsync gets a MipSdkExtensions proxy for a user SID,
 * caches that user's login info with the token encrypted, connects the proxy through a
 * challenge-response check, and registers the regular message dictionaries the first time the
 * proxy is created. Each received record is validated against its definition, then written through
 * the user's proxy with one reconnect attempt. If that fails, it is written through LogClient
 * under a backup id that carries the user SID as a parameter. Disposing unsubscribes from the
 * event and closes all proxies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Threading.Tasks;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.MipSdkExtensions.Definitions;
using Telvonex.MipSdkExtensions.Definitions.Security;
using Telvonex.OptimizerCommon;
using Telvonex.OptimizerCommon.Util.MipSdkExtension;
using VideoOS.Platform;
using VideoOS.Platform.Log;
using static Telvonex.OptimizerCommon.Definitions;
using LoggerRegistryConfig = Telvonex.LoggerRegistryConfig;

namespace Telvonex.EventServer.SecureEntry.Services.Audit
{
    [System.ComponentModel.Localizable(false)]
    internal class AuditLogService : IAuditLogService, IDisposable
    {
        private const string Component = "SecureEntry";
        private const string ComponentBackup = "SecureEntryBackup";
        private const string ResourceType = "AccessControl";
        private const string Category = "ExternalComponents";
        /// <summary>
        /// The placeholder name under which backup entries carry the user SID. It must match the
        /// placeholder added to the backup message templates.
        /// </summary>
        private const string BackupUserIdPlaceholderName = "bkpusrsid";
        private const string BackupIdAppendix = "_bkp";

        /// <summary>
        /// Keyed by user SID. An entry is replaced on every new session for that SID and is never
        /// removed here; connecting or reconnecting a proxy reads it, so that SID needs a prior
        /// InitUserSessionAsync call.
        /// </summary>
        private readonly Dictionary<string, LoginInfo> loginInfoCache = new Dictionary<string, LoginInfo>();

        private readonly Item secureEntryItem;
        private readonly List<AuditDefinition> auditDefinitions;
        private readonly IChallengeResponseService challengeResponseService;
        /// <summary>
        /// Static application name used for both regular and backup dictionaries and entries.
        /// </summary>
        private static string application = TelvonexProductName;

        public AuditLogService(Telvonex.EventServer.SecureEntry.Util.ISecureEntryConstantsService secureEntryConstantsService)
        {
            auditDefinitions = secureEntryConstantsService.GetAllAuditDefinitions();
            challengeResponseService = new ChallengeResponseService();

            // Records arrive through this event, so the subscription must exist before any batch
            // is sent; Dispose removes it.
            Protocol.SecureEntryWsClient.Instance.AuditLogs.AuditLogsReceived += AuditLogs_AuditLogsReceived;
            secureEntryItem = new Item(EnvironmentManager.Instance.MasterSite, TelvonexSecureEntryProductName);

            // With no definitions, backup registration is skipped. A later first-time session
            // would then throw in RegisterAuditDefinitions.
            if (auditDefinitions.Any())
            {
                RegisterBackupAuditDefinitions();
            }
        }

        public async Task InitUserSessionAsync(string userSid, string userName, string token, DateTime expireTimeUtc, bool secureOnly)
        {
            // Read before InitAsync so that it reflects whether a proxy existed before this call.
            // It decides whether dictionaries are registered, which happens once per new proxy and
            // not on every login.
            var newInstance = !MipSdkExtensionsProxy.IsInitialized(userSid);
            var mipSdkExtensions = await MipSdkExtensionsProxy.InitAsync(userSid);
            var encryptedToken = new StringEncryptor().Encrypt(token);
            var serverUri = EnvironmentManager.Instance.MasterSite.ServerId.Uri;
            // The cache entry is written before connecting because ConnectSecureAsync reads the
            // login info from this cache.
            loginInfoCache[userSid] = new LoginInfo(serverUri, userSid, userName, encryptedToken, expireTimeUtc,
                secureOnly);
            await ConnectSecureAsync(mipSdkExtensions, userSid);
            if (newInstance)
            {
                RegisterAuditDefinitions(mipSdkExtensions);
            }
        }

        /// <summary>
        /// Writes one record through the user's proxy. On the first RemotingException it closes the
        /// proxy, creates a new one, connects it and registers dictionaries again, then loops once
        /// more. A second RemotingException is rethrown to the event handler, and any other
        /// exception leaves at once.
        /// </summary>
        private void CreateAuditEntry(AuditLog auditLog, Item relatedItem)
        {
            // The serializable copy of the parameters is built once and reused by the retry.
            var logObjectParameters = new SerializableDictionary<string, string>(auditLog.Parameters);
            var success = false;
            var tryReconnect = false;
            while (success == false)
            {
                try
                {
                    var mipSdkExtensions = MipSdkExtensionsProxy.GetInstance(auditLog.Sid);
                    mipSdkExtensions.AuditEntry(auditLog.Sid, application, Component, auditLog.Id, relatedItem,
                        logObjectParameters, "Granted");
                    success = true;
                }
                catch (RemotingException)
                {
                    if (tryReconnect == false)
                    {
                        LoggerRegistryConfig.Log.Warn($"Communication error when creating audit entry. Reinitializing...");
                        tryReconnect = true;
                        MipSdkExtensionsProxy.Close(auditLog.Sid);
                        // The method is synchronous, so it blocks on the async init here; an
                        // exception from init or connect leaves the loop and sends the record to
                        // the backup path.
                        var mipSdkInstance = MipSdkExtensionsProxy.InitAsync(auditLog.Sid).Result;
                        // Waited on so the registration below and the retried entry run only
                        // after the connect finishes.
                        ConnectSecureAsync(mipSdkInstance, auditLog.Sid).GetAwaiter().GetResult();
                        RegisterAuditDefinitions(mipSdkInstance);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            LoggerRegistryConfig.Log.Debug($"New audit entry created. User: {auditLog.Sid} Id: {auditLog.Id}");
        }

        /// <summary>
        /// Writes through LogClient, without a per-user proxy, under the backup component with
        /// "_bkp" appended to the id. For example, "cardholder_added" becomes
        /// "cardholder_added_bkp", and the SID is added as a parameter for the backup template to
        /// show.
        /// </summary>
        private void CreateBackupAuditEntry(AuditLog auditLog, Item relatedItem)
        {
            var logObjectParameters = auditLog.Parameters.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            // Dictionary.Add throws if a record already has a parameter named "bkpusrsid".
            logObjectParameters.Add(BackupUserIdPlaceholderName, auditLog.Sid);
            var id = CreateBackupMessageId(auditLog.Id);
            LogClient.Instance.AuditEntry(application, ComponentBackup, id, relatedItem, logObjectParameters, "Granted");
            LoggerRegistryConfig.Log.Debug($"New BACKUP audit entry created. User: {auditLog.Sid} Id: {id}");
        }

        /// <summary>
        /// Runs the blocking Connect on the thread pool. A fresh challenge is created for every
        /// connection, and the response is verified against that same challenge.
        /// </summary>
        private Task ConnectSecureAsync(IMipSdkExtensions mipSdkExtensions, string userSid)
        {
            return Task.Run(() =>
            {
                var challenge = challengeResponseService.CreateChallenge();
                var response = mipSdkExtensions.Connect(loginInfoCache[userSid], challenge);
                challengeResponseService.VerifyResponse(challenge, response);
            });
        }

        /// <summary>
        /// Checks only that every parameter key appears as "{key}" in the first message of the
        /// matching definition; placeholders the record does not supply are allowed. For example,
        /// key "door" passes for the template "Door {door} opened" and fails for "Door opened".
        /// </summary>
        private void ValidateAuditLog(AuditLog auditLog)
        {
            var auditDefinition = auditDefinitions.FirstOrDefault(d => d.Id == auditLog.Id);
            if (auditDefinition == null)
            {
                throw new ArgumentException($"Audit with id '{auditLog.Id}' not registered");
            }
            var logTemplate = auditDefinition.Message.First().Value;
            var containsAllParameters = auditLog.Parameters.Keys.All(p => logTemplate.Contains("{" + p + "}"));
            if (containsAllParameters == false)
            {
                throw new ArgumentException(
                    $"Audit with id '{auditLog.Id}' contains mismatching parameters. Log message '{logTemplate}' doesn't contain all placeholder names: {string.Join(" and ", auditLog.Parameters.Keys)}.");
            }
        }

        /// <summary>
        /// Cultures come from the first definition, so every definition needs a message for each of
        /// those cultures, or d.Message[culture] throws KeyNotFoundException while the dictionary
        /// is built.
        /// </summary>
        private void RegisterAuditDefinitions(IMipSdkExtensions mipSdkExtensions)
        {
            if (!auditDefinitions.Any())
            {
                throw new InvalidOperationException("No audit definitions");
            }
            var cultures = auditDefinitions.First().Message.Keys;
            // The running assembly's version is registered with every culture's dictionary.
            var pluginVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            foreach (var culture in cultures)
            {
                mipSdkExtensions.AuditRegisterDictionary(
                    AppendCountryCode(culture),
                    pluginVersion,
                    application,
                    Component,
                    BuildLogMessagesDictionaryForCulture(culture),
                    ResourceType
                );
            }
            LoggerRegistryConfig.Log.Debug($"Registered {auditDefinitions.Count} audit log message definitions " +
                                           $"for {cultures.Count} cultures");
        }

        /// <summary>
        /// Mirrors RegisterAuditDefinitions, but registers through LogClient under the backup
        /// component and ids. It runs once, from the constructor.
        /// </summary>
        private void RegisterBackupAuditDefinitions()
        {
            if (!auditDefinitions.Any())
            {
                throw new InvalidOperationException("No audit definitions");
            }
            var cultures = auditDefinitions.First().Message.Keys;
            var pluginVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            foreach (var culture in cultures)
            {
                LogClient.Instance.RegisterDictionary(
                    new LogMessageDictionary(AppendCountryCode(culture),
                        pluginVersion,
                        application,
                        ComponentBackup, BuildBackupLogMessagesDictionaryForCulture(culture),
                        ResourceType)
                );
            }
            LoggerRegistryConfig.Log.Debug($"Registered {auditDefinitions.Count} BACKUP audit log message definitions " +
                                           $"for {cultures.Count} cultures");
        }

        /// <summary>
        /// Adds a country code to the registered language code.
        /// </summary>
        private string AppendCountryCode(string culture)
        {
            switch (culture)
            {
                case "fr":
                    return culture + "-FR";
                case "da":
                    return culture + "-DK";
                case "de":
                    return culture + "-DE";
                case "en":
                    return culture + "-US";
                case "es":
                    return culture + "-ES";
                case "it":
                    return culture + "-IT";
                case "ja":
                    return culture + "-JP";
                case "ko":
                    return culture + "-KR";
                case "pt":
                    return culture + "-BR";
                case "ru":
                    return culture + "-RU";
                case "sv":
                    return culture + "-SE";
                case "tr":
                    return culture + "-TR";
                // Chinese codes already carry a region and are returned unchanged, as are codes
                // not listed. "pt" becomes "pt-BR" and "en" becomes "en-US".
                case "zh-CN":
                    return culture ?? "";
                case "zh-TW":
                    return culture ?? "";
                default:
                    return culture;
            }
        }

        /// <summary>
        /// Maps each definition id to its message for one culture, with category
        /// ExternalComponents, group Audit, severity Info and a server related-object kind.
        /// </summary>
        private SerializableDictionary<string, SerializableLogMessage>
            BuildLogMessagesDictionaryForCulture(string culture)
        {
            return
                new SerializableDictionary<string, SerializableLogMessage>(auditDefinitions.ToDictionary(d => d.Id,
                    d => new SerializableLogMessage(d.Id, Category,
                        d.Message[culture], "Audit", "Info", GetStatus(d.Status),
                        Kind.Server)));
        }

        private Dictionary<string, LogMessage>
            BuildBackupLogMessagesDictionaryForCulture(string culture)
        {
            // Backup messages get " [USERID:{bkpusrsid}]" appended, so "Door {door} opened"
            // becomes "Door {door} opened [USERID:{bkpusrsid}]" and the log fills in the SID
            // passed with each backup entry.
            return new Dictionary<string, LogMessage>(auditDefinitions.ToDictionary(d => CreateBackupMessageId(d.Id),
                d => new LogMessage
                {
                    Id = CreateBackupMessageId(d.Id),
                    Category = Category,
                    Message = d.Message[culture] + " [USERID:{" + BackupUserIdPlaceholderName + "}]",
                    Group = "Audit",
                    Severity = "Info",
                    Status = GetStatus(d.Status),
                    RelatedObjectKind = Kind.Server
                }));
        }

        private string CreateBackupMessageId(string id)
        {
            return id + BackupIdAppendix;
        }

        /// <summary>
        /// Any AuditStatus other than these three throws NotImplementedException during
        /// registration.
        /// </summary>
        private string GetStatus(AuditStatus status)
        {
            switch (status)
            {
                case AuditStatus.Success:
                    return "Success";
                case AuditStatus.Failure:
                    return "Failure";
                case AuditStatus.StatusQuo:
                    return "StatusQuo";
                default:
                    throw new NotImplementedException();
            }
        }

        private void AuditLogs_AuditLogsReceived(object sender, Protocol.SecureEntryAuditLogsReceivedArgs e)
        {
            foreach (var auditLog in e.AuditLogBatchData.AuditLogs)
            {
                // A record that fails validation is not sent to the backup path; it is logged and
                // skipped, and the rest of the batch is still processed.
                try
                {
                    ValidateAuditLog(auditLog);
                }
                catch (ArgumentException ex)
                {
                    LoggerRegistryConfig.Log.Warn($"Invalid audit log (id:{auditLog.Id}) for user: {auditLog.Sid}. {ex.Message}");
                    continue;
                }
                // Any exception from the regular write, including the RemotingException rethrown
                // after the retry, sends the record to the backup path and records a tracking
                // event with its message. An exception from the backup write itself is not caught
                // here and stops the rest of the batch.
                try
                {
                    CreateAuditEntry(auditLog, secureEntryItem);
                }
                catch (Exception ex)
                {
                    LoggerRegistryConfig.Log.Warn($"Not possible to create audit log (id:{auditLog.Id}) for user: {auditLog.Sid}. {ex.Message}. " +
                                                  $"Trying to create 'anonymous' audit log instead...");
                    CreateBackupAuditEntry(auditLog, secureEntryItem);

                    Tracker.Instance.TrackEvent(
                        "Backup Audit Log Entry",
                        "Reason",
                        ex.Message
                    );
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region IDisposable Support

        private bool disposedValue;

        /// <summary>
        /// The handler is removed before closing the proxies so that no further batches arrive;
        /// disposedValue makes later calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Protocol.SecureEntryWsClient.Instance.AuditLogs.AuditLogsReceived -= AuditLogs_AuditLogsReceived;
                    MipSdkExtensionsProxy.CloseAll();
                }

                disposedValue = true;
            }
        }
        #endregion
    }
}
