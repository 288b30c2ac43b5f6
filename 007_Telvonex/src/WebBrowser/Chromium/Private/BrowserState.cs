namespace Telvonex.WebBrowser.Chromium.Private
{
    /// <summary>
    /// The load states a browser moves through; Aborted and Error are separate end states, unlike
    /// Loaded.
    /// </summary>
    internal enum BrowserState
    {
        /// <summary>
        /// The browser has been created.
        /// </summary>
        Initialized, 

        /// <summary>
        /// The browser is loading the page.
        /// </summary>
        Loading,

        /// <summary>
        /// The browser loaded unaborted
        /// </summary>
        Loaded, 

        /// <summary>
        /// The browser loaded aborted due to error or some other reason.
        /// </summary>
        Aborted,


        /// <summary>
        /// The browser encountered an error due to the page it was asked to load.
        /// </summary>
        Error
    }
}
