/*
 * View model for the door controller list shown by the native AddDoorControllers view. It is
 * filled with five entries.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;

namespace CameraAssistantExtension.SecureEntry.ViewModels
{
    class AddDoorsVM : ObservableObject
    {
        public ObservableCollection<DoorControlVM> DoorControls { get; }

        public AddDoorsVM()
        {
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
            }

            // Two entries are Added, one is Adding and two keep the enum's default state.
            // DoorControls is assigned once, so later changes go through the collection itself.
            DoorControls = new ObservableCollection<DoorControlVM>
            {
                new DoorControlVM("TELVONEX A1601", "ACCC1234567") { AddState = DoorControllerAddStates.Added },
                new DoorControlVM("TELVONEX A1601", "ACCC1234567"),
                new DoorControlVM("TELVONEX A1001", "ACCC1234567") { AddState = DoorControllerAddStates.Added },
                new DoorControlVM("TELVONEX A1601", "ACCC1234567") { AddState = DoorControllerAddStates.Adding },
                new DoorControlVM("TELVONEX A1001", "ACCC1234567")
            };
        }
    }
}
