/*
 * Describes a tree of menu entries. Each entry has a title, child entries, a view type, a
 * SecureEntryViews target and a URL. Unspecified is the zero default of the views.
 */
using System.Collections.Generic;

namespace CameraAssistantExtension.SecureEntry
{
   internal enum ViewTypes
   {
      Native,
      WebView,
   }

   internal enum SecureEntryViews
   {
      Unspecified,
      Home,
      AddDoorControllers,
      VmsIntegration,
      DoorsAndZones,
      MultiSite,
      ActiveDirectorySettings,
      CardFormatsAndPIN,
      EncryptedCommunication,
      IdentificationProfiles,
      AccessManagement,
   }

   internal interface IMenuItem
   {
      string Title { get; }

      List<IMenuItem> Children { get; }

      ViewTypes Type { get; }

      SecureEntryViews View { get; }

      string Url { get; }
   }
}
