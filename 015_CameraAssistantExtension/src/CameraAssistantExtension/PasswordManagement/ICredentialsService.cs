/*
 * Sets a user name and password as credentials.
 */
using System;
using VideoOS.Platform;

namespace CameraAssistantExtension.PasswordManagement
{
    internal interface ICredentialsService
    {
        void SetCredentials(String userName, String password);
    }
}
