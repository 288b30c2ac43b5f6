/*
 * Serves cardholder lookups and name searches for the access-control platform from an in-memory
 * list of cardholders that is refetched from the SecureEntry collection service at most once a
 * minute. Both public entry points block on GetCachedCardHoldersAsync, which holds a one-slot
 * semaphore while it decides whether the cache has expired, reloads it and compares the new list
 * with the previous one. Cardholders whose name, properties or picture changed are converted and
 * announced through FireCredentialHoldersChanged, and a change in the total count is reported as a
 * telemetry event. Failures are logged or tracked and turned into a null result instead of
 * reaching the caller.
 */
using Telvonex.EventServer.SecureEntry.Protocol;
using Telvonex.EventServer.SecureEntry.Protocol.Data.Collections;
using Telvonex.EventServer.SecureEntry.Util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using Telvonex.LoggerRegistryConfig;

namespace Telvonex.EventServer.SecureEntry.Managers
{
    internal class SecureEntryCredentialHolderManager : ACCredentialHolderManager, IDisposable
    {

        public override bool CredentialHolderSearchSupported => true;

        public override bool CredentialHolderImageOverrideEnabled => false;

        /// <summary>
        /// One slot, so only one caller at a time can read or rebuild the cache; Dispose releases
        /// it.
        /// </summary>
        private readonly SemaphoreSlim cacheSemaphore = new(1, 1);
        private readonly TimeSpan cacheExpireDuration = TimeSpan.FromMinutes(1);
        private readonly List<CardHolder> cachedCardHolders = [];
        /// <summary>
        /// Starts at DateTime.MinValue, so the first call always loads.
        /// </summary>
        private DateTime cacheExpireTime;
        private bool isDisposed;

        public override ACCredentialHolder GetCredentialHolder(string credentialHolderId)
        {
            try
            {
                // Blocks the calling thread until the cache is ready. An unknown id makes
                // FirstOrDefault return null, which GetCardHolderAsACCredentialHolder passes
                // through as a null holder.
                var cardHolder = GetCachedCardHoldersAsync().GetAwaiter().GetResult()
                    .FirstOrDefault(ch => ch.Id.Equals(credentialHolderId));
                return GetCardHolderAsACCredentialHolder(cardHolder);
            }
            catch (Exception e)
            {
                // Socket errors go to the log and everything else to the tracker; either way the
                // caller gets null rather than an exception.
                if (e is SecureEntryWsException)
                {
                    Log.Error("A web socket error occurred when getting cardholders", e);
                }
                else
                {
                    Tracker.Instance.TrackError("Error Getting Cardholder", e);
                }
                return null;
            }
        }

        public override ACCredentialHolderSearchResults SearchCredentialHolders(string searchString, int searchLimit)
        {
            try
            {
                var cardHolders = GetCachedCardHoldersAsync().GetAwaiter().GetResult();
                // Matching is a case-insensitive substring test on the name, so an empty or
                // all-space search string matches every cardholder; a null search string throws
                // here and ends in the catch below.
                var lowerCaseSearchString = searchString.ToLowerInvariant().Trim();
                var results = cardHolders.Where(ch => ch.Name.ToLowerInvariant().Contains(lowerCaseSearchString))
                    .Select(ch => new ACCredentialHolderSearchResult(ch.Id, ch.Name, new List<string>()));
                return new ACCredentialHolderSearchResults(results, false);
            }
            catch (Exception e)
            {
                if (e is SecureEntryWsException)
                {
                    Log.Error("A web socket error occurred when searching cardholders", e);
                }
                else
                {
                    Tracker.Instance.TrackError("Error Searching Cardholder", e);
                }
                return null;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
#pragma warning disable CA1001 // Types that own disposable fields should be disposable
                    cacheSemaphore.Dispose();
#pragma warning restore CA1001 // Types that own disposable fields should be disposable
                }
                isDisposed = true;
            }
        }

        private async Task<List<CardHolder>> GetCachedCardHoldersAsync()
        {
            await cacheSemaphore.WaitAsync();
            try
            {
                // On a failed fetch the list has already been cleared and the expiry time is not
                // moved forward, so callers see an empty list until a later call reloads it
                // successfully.
                if (cacheExpireTime < DateTime.UtcNow)
                {
                    // Snapshot taken before clearing, so the comparison below can run against the
                    // previous contents.
                    var oldCachedCardHolders = cachedCardHolders.ToList();
                    cachedCardHolders.Clear();
                    cachedCardHolders.AddRange(await GetCardHolderCollectionAsync());
                    cacheExpireTime = DateTime.UtcNow + cacheExpireDuration;

                    var addToReloadList = new List<CardHolder>();
                    // Only cardholders present in both lists are checked; added or removed ones
                    // never reach the reload list. Each is added at most once, at the first
                    // difference found.
                    foreach (var newCardHolder in cachedCardHolders)
                    {
                        var oldCardHolder = oldCachedCardHolders.FirstOrDefault(ch => ch.Id.Equals(newCardHolder.Id));
                        if (oldCardHolder != null)
                        {
                            if (!newCardHolder.Name.Equals(oldCardHolder.Name))
                            {
                                addToReloadList.Add(newCardHolder);
                                continue;
                            }

                            // SequenceEqual is order-sensitive, so the same properties in a
                            // different order count as a change.
                            if (!newCardHolder.Properties.SequenceEqual(oldCardHolder.Properties))
                            {
                                addToReloadList.Add(newCardHolder);
                                continue;
                            }

                            // A null picture string compares equal only to another null one.
                            if (!string.Equals(newCardHolder.PictureBase64Encoded, oldCardHolder.PictureBase64Encoded))
                            {
                                addToReloadList.Add(newCardHolder);
                                continue;
                            }
                        }
                    }

                    // Only the count is compared: removing one cardholder and adding another
                    // leaves it unchanged and sends no event, while going from 10 to 11 sends
                    // CardholderCount 11.
                    if (cachedCardHolders.Count != oldCachedCardHolders.Count)
                    {
                        var eventMetrics = new Dictionary<string, double>
                        {
                            { "CardholderCount", cachedCardHolders.Count}
                        };
                        Tracker.Instance.TrackEvent("Cardholder List Update", properties: null, metrics: eventMetrics);
                    }

                    if (addToReloadList.Any())
                    {
                        FireCredentialHoldersChanged(addToReloadList.Select(cch => GetCardHolderAsACCredentialHolder(cch)));
                    }
                }

                // Returns a copy so callers can enumerate it while a later reload clears and
                // refills the shared list.
                return cachedCardHolders.ToList();
            }
            finally
            {
                // After Dispose the semaphore is no longer released.
                if (!isDisposed)
                {
                    _ = cacheSemaphore.Release();
                }
            }
        }

        private async Task<IEnumerable<CardHolder>> GetCardHolderCollectionAsync()
        {
            // Creates a new service for each reload and passes no cancellation, so a slow fetch
            // holds the semaphore for as long as it runs.
            ISecureEntryCollectionService service = new SecureEntryCollectionService();
            return await service.FetchCardHoldersAsync(default(CancellationToken));
        }

        private ACCredentialHolder GetCardHolderAsACCredentialHolder(CardHolder cardHolder)
        {
            if (cardHolder is null)
            {
                return null;
            }

            // Always empty, so no credential types are reported for any holder.
            var credentialTypes = new List<string>();

            var image = GetImageFromCardHolder(cardHolder);
            var properties = GetPropertiesFromCardHolder(cardHolder);

            return new ACCredentialHolder(cardHolder.Id, cardHolder.Name, credentialTypes, image, properties);
        }

        private List<ACProperty> GetPropertiesFromCardHolder(CardHolder cardHolder)
        {
            if (cardHolder.Properties != null)
            {
                return cardHolder.Properties?.Select(p => new ACProperty(p.Key, p.Value)).ToList();
            }

            // Missing properties become an empty list, not null.
            return [];
        }

        private Image GetImageFromCardHolder(CardHolder cardHolder)
        {
            // A null or empty picture string yields no image. Otherwise the bytes are decoded and
            // ImageConverter builds the Bitmap; malformed base64 throws FormatException to the
            // public caller's catch.
            var base64String = cardHolder?.PictureBase64Encoded;

            if (string.IsNullOrEmpty(base64String))
            {
                return null;
            }

            return (Bitmap)new ImageConverter().ConvertFrom(Convert.FromBase64String(base64String));
        }
    }
}
