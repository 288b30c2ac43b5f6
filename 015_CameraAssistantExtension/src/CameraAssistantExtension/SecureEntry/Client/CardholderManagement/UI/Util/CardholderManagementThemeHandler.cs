/*
 * Singleton that repeats the shared ThemeHandler's ThemeChanged as its own ThemeChanged event, so
 * cardholder management views subscribe here. Init creates the instance once and raises the event
 * straight away. Instance throws until Init has run.
 */
using Telvonex.OptimizerCommon.UI.Wpf.Theme;
using System;
using System.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.Client.CardholderManagement.UI.Util
{
    [Localizable(false)]
    internal class CardholderManagementThemeHandler
    {
        private static CardholderManagementThemeHandler instance;

        public CardholderManagementThemeHandler()
        {
            // This subscription is never removed, so the singleton stays attached to the shared
            // handler once created.
            ThemeHandler.Instance.ThemeChanged += (o, e) => ApplyTheme();
        }

        public event EventHandler ThemeChanged;

        public static CardholderManagementThemeHandler Instance => instance ?? throw new InvalidOperationException("Theme handler must be initialized");

        public static void Init()
        {
            if (instance == null) instance = new CardholderManagementThemeHandler();
            // Raises ThemeChanged on every Init call, including repeated ones, while the instance
            // is created only once.
            instance.ApplyTheme();
        }

        private void ApplyTheme()
        {
            ThemeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
