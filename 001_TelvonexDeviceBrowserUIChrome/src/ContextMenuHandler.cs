/*
 * Replaces the engine's default context menu with a fixed menu: a custom Reload item, then Cut,
 * Copy and Paste, then Print. Choosing Reload calls the owning ChromeBrowser's ReloadPage. The
 * other items aren't handled here, so the engine carries out its built-in commands for them.
 * RunContextMenu returns false, which leaves the engine to display the menu itself.
 */
using CefSharp;
using Telvonex.WebBrowser.Properties;

namespace Telvonex.WebBrowser.Chromium.Private
{
    internal class ContextMenuHandler : IContextMenuHandler
    {
        /// <summary>
        /// CustomFirst is the first id the engine sets aside for application commands, so Reload
        /// can't clash with a built-in command.
        /// </summary>
        private const CefMenuCommand CustomMenuCommandReload = CefMenuCommand.CustomFirst;

        private ChromeBrowser owner;


        public ContextMenuHandler(ChromeBrowser owner)
        {
            this.owner = owner;
        }

        public void OnBeforeContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model)
        {
            // Clears the default items whatever was right-clicked, so the menu is the same on
            // links, images and plain text.
            model.Clear();

            model.AddItem(CustomMenuCommandReload, Resources.ContextMenuReload);
            model.AddSeparator();
            
            model.AddItem(CefMenuCommand.Cut, Resources.ContextMenuCut);
            model.AddItem(CefMenuCommand.Copy, Resources.ContextMenuCopy);
            model.AddItem(CefMenuCommand.Paste, Resources.ContextMenuPaste);
            model.AddSeparator();
            model.AddItem(CefMenuCommand.Print, Resources.ContextMenuPrint);
        }

        public bool OnContextMenuCommand(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, CefMenuCommand commandId, CefEventFlags eventFlags)
        {
            if (commandId == CustomMenuCommandReload)
            {
                owner.ReloadPage();
                return true;
            }

            // False hands Cut, Copy, Paste and Print back to the engine's own handling.
            return false;
        }

        public void OnContextMenuDismissed(IWebBrowser browserControl, IBrowser browser, IFrame frame)
        {
        }


        public bool RunContextMenu(IWebBrowser browserControl, IBrowser browser, IFrame frame, IContextMenuParams parameters, IMenuModel model, IRunContextMenuCallback callback)
        {
            return false;
        }
    }
}
