// Stand-in for the VMS SDK (VideoOS.*): looks up and searches the credential holders (cardholders) of an access-control system. See the README.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACCredentialHolderManager
    {
        public event EventHandler<IEnumerable<ACCredentialHolder>> CredentialHoldersChanged;

        public abstract bool CredentialHolderSearchSupported { get; }
        public abstract bool CredentialHolderImageOverrideEnabled { get; }
        public abstract ACCredentialHolder GetCredentialHolder(string credentialHolderId);
        public abstract ACCredentialHolderSearchResults SearchCredentialHolders(string searchString, int searchLimit);

        protected void FireCredentialHoldersChanged(IEnumerable<ACCredentialHolder> credentialHolders)
        {
            CredentialHoldersChanged?.Invoke(this, credentialHolders);
        }
    }
}
