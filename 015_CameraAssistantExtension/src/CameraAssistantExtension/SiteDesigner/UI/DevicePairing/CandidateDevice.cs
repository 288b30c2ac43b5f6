/*
 * Wraps one site design device for the pairing list and tracks whether the user has paired it, so
 * the list can group entries by that choice.
 */
using System.ComponentModel;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SiteDesigner.Api;

namespace CameraAssistantExtension.SiteDesigner.UI.DevicePairing
{
    /// <summary>
    /// Binding object that combines an SDI devices with its VMS pairing
    /// </summary>
    [Localizable(false)]
    public class CandidateDevice : INotifyPropertyChanged
    {
        private bool isSelected;

        public CandidateDevice(SdItem designDevice)
        {
            Device = designDevice;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public SdItem Device { get; }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                // Group is computed from IsSelected, so it is raised too. Both events fire on
                // every set, even when the value is unchanged.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Group"));
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public string Name => Device?.Name;

        public string Group => IsSelected ? Resources.SiteDesignerDeviceGroupPaired : Resources.SiteDesignerDeviceGroupNotPaired;

        /// <summary>
        /// A null Device gives " - ", because null operands concatenate as empty strings.
        /// </summary>
        public override string ToString() => Device?.Name + " - " + Device?.ProductVariantName;
    }
}
