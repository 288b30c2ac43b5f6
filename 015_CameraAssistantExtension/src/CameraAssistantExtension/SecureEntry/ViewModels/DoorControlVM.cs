/*
 * One row in the door controller list: model and serial number fixed at construction, plus an add
 * state that notifies bindings.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class DoorControlVM : ObservableObject
    {
        DoorControllerAddStates addState;
        public string Model { get; }
        public string SerialNumber { get; }
        /// <summary>
        /// SetProperty raises PropertyChanged only when the new state differs from the current one.
        /// </summary>
        public DoorControllerAddStates AddState { get => addState; set { SetProperty(ref addState, value); } }

        public DoorControlVM(string model, string serialNumber)
        {
            Model = model;
            SerialNumber = serialNumber;
        }
    }
}
