/*
 * Helpers for Smart Client plug-ins that locate things through the window that holds a view. Each
 * view item lookup takes the window's first child as a ViewAndLayoutItem and uses the plug-in
 * instance's "Index" property as a position in that view. GetAssociatedCamera reads the camera id
 * from the view item at that position. GetViewItemId asks the layout for that position's id.
 * IsLiveWorkSpace compares the window's current workspace with the built-in live workspace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Log = Telvonex.LoggerRegistryConfig.Log;

namespace Telvonex.OptimizerCommon.Util
{
    [Localizable(false)]
    public class WindowHelper
    {
        /// <summary>
        /// Gets the camera shown in the view item that the view item instance belongs to.
        /// </summary>
        /// <param name="viewItemInstance">The view item instance for the MIP plug-ins.</param>
        /// <param name="window">The window that holds the view.</param>
        /// <returns>The camera item, or null if none is found.</returns>
        public static Item GetAssociatedCamera(Item viewItemInstance, Item window)
        {
            if (viewItemInstance == null || window == null)
            {
                Log.Error("viewItemInstance or window is null");
                return null;
            }

            // GetViewItemIndex has already logged the reason when it returns -1.
            int itemIndex = GetViewItemIndex(viewItemInstance, window);
            if (itemIndex == -1)
            {
                return null;
            }

            var viewItems = GetViewItemsFromWindow(window);
            var viewItem = viewItems[itemIndex];

            if (viewItem?.Properties == null)
            {
                Log.Error("No properties for the viewItem");
                return null;
            }

            string cameraIdString = string.Empty;
            // CurrentCameraId is used first. Otherwise the id is read out of the
            // EmbeddedCameraFQID text.
            if (viewItem.Properties.ContainsKey("CurrentCameraId"))
            {
                cameraIdString = viewItem.Properties["CurrentCameraId"];
            }
            else
            {
                // Matches a GUID with optional braces or parentheses and optional hyphens.
                const string guidRegexPattern = @"[({]?[a-fA-F0-9]{8}[-]?([a-fA-F0-9]{4}[-]?){3}[a-fA-F0-9]{12}[})]?";
                // Captures a GUID that directly follows the text "ObjectId>". Group 1 is the whole
                // GUID, because the repeated four-digit block is group 2. The greedy ".+" picks
                // the last such occurrence.
                var regex = new Regex(@".+ObjectId>(" + guidRegexPattern + ")", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                string cameraFqidString = string.Empty;
                if (viewItem.Properties.ContainsKey("EmbeddedCameraFQID"))
                {
                    cameraFqidString = viewItem.Properties["EmbeddedCameraFQID"].ToString();
                }

                var match = regex.Match(cameraFqidString);
                if (match.Success)
                {
                    cameraIdString = match.Groups[1].Value;
                }
            }

            Guid cameraId = Guid.Empty;
            // A missing or unparsable id, or one found by no pattern, gives null.
            if (Guid.TryParse(cameraIdString, out cameraId))
            {
                try
                {
                    // One static lock serialises every configuration lookup made through this
                    // method.
                    lock (getItemLock)
                    {
                        return Configuration.Instance.GetItem(cameraId, Kind.Camera);
                    }
                }
                catch (ArgumentException e)
                {
                    Log.Error("Failed to get item (camera) from camera ID", e);
                }
            }

            return null;
        }

        public static Guid GetViewItemId(Item viewItemInstance, Item window)
        {
            if (viewItemInstance == null || window == null)
            {
                Log.Error("viewItemInstance or window is null");
                return Guid.Empty;
            }

            // The index must fall inside the layout array, otherwise Guid.Empty is returned.
            var viewAndLayoutItem = window.GetChildren().FirstOrDefault() as ViewAndLayoutItem;
            if (viewAndLayoutItem?.Layout != null)
            {
                int itemIndex = GetViewItemIndex(viewItemInstance, window);
                if (itemIndex >= 0 && itemIndex < viewAndLayoutItem.Layout.Length)
                {
                    // Catch the NullReferenceException that randomly happens when getting the view item id.
                    try
                    {
                        return viewAndLayoutItem.ViewItemId(itemIndex);
                    }
                    catch (Exception e)
                    {
                        if (e is NullReferenceException)
                        {
                            Log.Error($"Failed to get view item id for layout index {itemIndex}. {e.Message}");
                            return Guid.Empty;
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }

            return Guid.Empty;
        }

        private static object getItemLock = new object();

        /// <summary>
        /// A window whose first child is not a ViewAndLayoutItem, or an InvalidOperationException
        /// while reading children, gives an empty list.
        /// </summary>
        private static List<Item> GetViewItemsFromWindow(Item window)
        {
            if (window.GetChildren().FirstOrDefault() is ViewAndLayoutItem viewAndLayoutItem)
            {
                try
                {
                    return viewAndLayoutItem.GetChildren();
                }
                catch (InvalidOperationException exception)
                {
                    Log.Error("Internal error when getting view items", exception);
                    return new List<Item>();
                }
            }

            return new List<Item>();
        }

        private static int GetViewItemIndex(Item viewItemInstance, Item window)
        {
            var viewItems = GetViewItemsFromWindow(window);
            if (viewItems.Count == 0)
            {
                Log.Error("Could not find view items from window");
                return -1;
            }

            // Retrieve the camera associated with the specified view item instance.
            if (viewItemInstance.Properties == null || !viewItemInstance.Properties.ContainsKey("Index"))
            {
                Log.Error("Failed to find view-item index property");
                return -1;
            }

            // Parsed with the invariant culture, so for example "2" gives 2 on any machine locale.
            if (!int.TryParse(viewItemInstance.Properties["Index"], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out int itemIndex))
            {
                Log.Error("Failed to parse view-item index");
                return -1;
            }

            return itemIndex;
        }

        /// <summary>
        /// Asks the Smart Client for the window's current workspace and takes the first result.
        /// When no result comes back, it falls back to the workspace currently shown. A null window
        /// skips both lookups.
        /// </summary>
        public static bool IsLiveWorkSpace(Item window)
        {
            var currentWorkspaceId = Guid.Empty;
            if (window != null)
            {
                var result = EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.GetCurrentWorkspaceRequest), window.FQID);
                if (result != null && result.Count > 0)
                {
                    currentWorkspaceId = ((Item)result.First()).FQID.ObjectId;
                }
                else if (ClientControl.Instance.ShownWorkSpace != null)
                {
                    currentWorkspaceId = ClientControl.Instance.ShownWorkSpace.FQID.ObjectId;
                }
            }

            return currentWorkspaceId == ClientControl.LiveBuildInWorkSpaceId;
        }
    }
}
