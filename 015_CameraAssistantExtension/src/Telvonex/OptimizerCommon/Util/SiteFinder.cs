/*
 * Produces a flat list of SiteData for the site the user logged in to and every reachable
 * sub-site. It walks the platform's site item tree depth-first, starting at the master site. The
 * master site's connection data comes from the environment's MasterSite. Each sub-site's data
 * comes from its FQID, through its login settings or, when there is no user context, from its URI.
 * A sub-site that throws is logged, and its whole branch is left out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VideoOS.Platform;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class SiteFinder
    {
        /// <summary>
        /// Finds all  connected sites, from this site and sub sites
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<SiteData> FindAll()
        {
            // Throws when the environment has no master site, for example before login.
            if (EnvironmentManager.Instance.MasterSite == null)
            {
                throw new Exception("No master site found");
            }

            var masterSite = EnvironmentManager.Instance.GetSiteItem(EnvironmentManager.Instance.MasterSite);

            return GetAllSubSites(masterSite, true);
        }

        /// <summary>
        /// Adds all sites i.e subsites recursively using the Item object given.
        /// </summary>
        /// <param name="site">The Item, containing the fqid and site information.</param>
        /// <param name="isMasterSite">If true, indicates that this is the top site. I.e the site user logged in to.</param>
        private IReadOnlyList<SiteData> GetAllSubSites(Item site, bool isMasterSite)
        {
            var siteDataList = new List<SiteData>();
            // Only items of kind Server produce an entry.
            if (site.FQID.Kind.Equals(Kind.Server))
            {
                siteDataList.Add(CreateSiteData(site, isMasterSite));
            }

            // Non-server children are neither added nor descended into.
            var children = site.GetChildren();
            foreach (var child in children)
            {
                if (child != null)
                {
                    if (child.FQID.Kind.Equals(Kind.Server))
                    {
                        // The recursive result is added only after it returns, so one failure
                        // drops the failing site and all its sub-sites. Sites already collected
                        // are kept.
                        try
                        {
                            siteDataList.AddRange(GetAllSubSites(child, false));
                        }
                        catch (Exception exception)
                        {
                            Log.Info("Cannot reach sub site", exception);
                        }
                    }
                }
            }

            return siteDataList;
        }

        private SiteData CreateSiteData(Item site, bool isMasterSite)
        {
            if (isMasterSite)
            {
                // The master site reuses the environment's own ServerId instead of deriving one
                // from the item.
                var masterSiteData = new SiteData(true, EnvironmentManager.Instance.MasterSite.ServerId.ServerHostname,
                    EnvironmentManager.Instance.MasterSite.ServerId.Serverport, EnvironmentManager.Instance.MasterSite.ServerId);
                return masterSiteData;
            }

            var serverId = GetServerIdFromFqid(site.FQID);
            return new SiteData(false, serverId.ServerHostname, serverId.Serverport, serverId);
        }

        /// <summary>
        /// Throws when the FQID or its ServerId is null.
        /// </summary>
        public ServerId GetServerIdFromFqid(FQID fqid)
        {
            if (fqid?.ServerId == null)
            {
                throw new Exception($"Fqid or ServerId is null, is fqid null = {fqid == null}");
            }

            if (fqid.ServerId.UserContext == null) //This state occurs when the user is logged in using HTTP
            {
                // In the Smart Client this falls back to the master site's ServerId. Elsewhere a
                // new ServerId is built from the FQID's own URI host and port.
                if (EnvironmentManager.Instance.EnvironmentType == EnvironmentType.SmartClient)
                {
                    return EnvironmentManager.Instance.MasterSite.ServerId;
                }

                return new ServerId(fqid.ServerId.ServerType,
                    fqid.ServerId.Uri.Host,
                    fqid.ServerId.Uri.Port,
                    fqid.ServerId.Id);
            }

            // The server type, host, port and Guid come from the login settings for this FQID. A
            // missing login setting or URI throws.
            var loginSettings = fqid.ServerId.UserContext.GetLoginSettings(fqid);
            if (loginSettings?.Uri == null)
            {
                throw new Exception($"loginSettings or Uri is null,is loginSettings null {loginSettings == null}");
            }

            return new ServerId(loginSettings.ServerType, loginSettings.Uri.Host, loginSettings.Uri.Port, loginSettings.Guid);
        }
    }
}
