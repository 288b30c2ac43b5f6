/*
 * Declares reading, saving and deleting custom actions in the action library.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvonex.OptimizerCommon.Actions.Library
{
    internal interface IActionLibraryService
    {
        IList<CustomAction> GetActionLibrary();
        void SaveAction(CustomAction action);
        void DeleteAction(CustomAction action);
    }
}
