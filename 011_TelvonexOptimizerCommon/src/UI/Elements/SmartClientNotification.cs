using System;
using System.ComponentModel;
using Telvonex.LoggerRegistryConfig;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Telvonex.OptimizerCommon.UI.Elements
{
    /// <summary>
    /// One message at the top of the Smart Client's window, owned by a plug-in part: showing it
    /// again replaces its text, Hide removes it. As an IProgress it shows the last text with the
    /// progress in percent.
    /// </summary>
    public class SmartClientNotification : IDisposable, IProgress<double>
    {
        private readonly object owner;
        private readonly Guid messageId = Guid.NewGuid();
        private string lastMessage = string.Empty;
        private SmartClientMessageDataType lastType = SmartClientMessageDataType.Information;
        private bool isShown;

        public SmartClientNotification(object owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Raised when the user clicks the button of the message.
        /// </summary>
        public event EventHandler OnButtonClicked;

        public void Show(string message, SmartClientMessageDataType type, string buttonText = null)
        {
            lastMessage = message;
            lastType = type;
            Send(MessageId.SmartClient.SmartClientMessageCommand, new SmartClientMessageData
            {
                MessageId = messageId,
                MessageType = type,
                IsClosable = true,
                Message = message,
                ButtonText = buttonText,
                ButtonClicked = buttonText == null ? (Action)null : () => OnButtonClicked?.Invoke(this, EventArgs.Empty)
            });
            isShown = true;
        }

        public void Hide()
        {
            if (isShown)
            {
                Send(MessageId.SmartClient.SmartClientMessageRemoveCommand, new SmartClientMessageData { MessageId = messageId });
                isShown = false;
            }
        }

        [Localizable(false)]
        public void Report(double value)
        {
            string message = lastMessage;
            Show($"{message} ({value * 100:0} %)", lastType);
            // The next report adds its percentage to the text shown before the progress.
            lastMessage = message;
        }

        public void Dispose()
        {
            Hide();
        }

        private void Send(string messageId, SmartClientMessageData data)
        {
            try
            {
                EnvironmentManager.Instance.SendMessage(new Message(messageId, data));
            }
            catch (Exception ex)
            {
                Log.Error($"Smart Client message of {owner?.GetType().Name} failed", ex);
            }
        }
    }
}
