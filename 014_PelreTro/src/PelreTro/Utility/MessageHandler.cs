/*
 * Shows a closable notification in the client by packing the caller's id, message type and text
 * into SmartClientMessageData and sending it as a SmartClientMessageCommand through the
 * environment manager.
 */
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace PelreTro.Utility
{
    internal static class MessageHandler
    {
        public static void ShowMessage(Guid messageGuid, SmartClientMessageDataType messageType, string text)
        {
            var smartClientMessageData = new SmartClientMessageData
            {
                MessageId = messageGuid,
                MessageType = messageType,
                IsClosable = true,
                Message = text
            };

            var message = new Message(MessageId.SmartClient.SmartClientMessageCommand, smartClientMessageData);
            EnvironmentManager.Instance.SendMessage(message);
        }

    }
}
