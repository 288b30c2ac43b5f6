/*
 * Backs a tab for allocating door licenses. It keeps three counts: the committed allocation, a
 * pending value the user steps up or down, and an estimate supplied by a caller. InitAsync must
 * run first: it loads the existing door count from the license service, then reads the committed
 * allocation from the DoorLicenseHandler singleton, which the allocation setter also writes back
 * to. Apply commits the pending value and marks the allocation as edited; Reset returns it to the
 * estimate and clears that flag. While nothing is edited, UpdateEstimatedDoorLicenseCount keeps
 * the allocation following the estimate. Dispose detaches from the singleton's activated-count
 * event.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using CameraAssistantExtension.Properties;
using CameraAssistantExtension.SecureEntry.Services.DeviceManagement;
using CameraAssistantExtension.SecureEntry.Services.License;
using Telvonex.LoggerRegistryConfig;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace CameraAssistantExtension.SecureEntry.Management.ViewModels.DeviceManagement
{
    class DoorLicensesVM : ObservableObject, ITabControlItem, IDisposable
    {
        /// <summary>
        /// Upper bound checked by the increment command and by CanIncrementLicenseAllocation.
        /// </summary>
        const int MaxDoorLicenseAllocationCount = 99999;

        readonly ISecureEntryLicenseService secureEntryLicenseService;

        bool isEnabled;
        bool isSelected;
        int existingDoorCount;
        int allocatedDoorLicenseCount;
        /// <summary>
        /// Pending value shown in the editor; until it is applied it may differ from the committed
        /// one, which is what CanApply tests.
        /// </summary>
        int userAllocatedDoorLicenseCount;
        /// <summary>
        /// Latest estimate from InitAsync or UpdateEstimatedDoorLicenseCount, and the target of
        /// Reset.
        /// </summary>
        int calculatedDoorLicenseCount;
        /// <summary>
        /// Set when the user applies a value, or when InitAsync finds the stored allocation differs
        /// from the estimate; while set, estimate updates no longer overwrite the allocation.
        /// </summary>
        bool isDoorLicenseAllocationEdited;
        string validationError;
        bool disposedValue;

        public OverlayVM OverlayVM { get; } = new OverlayVM();

        /// <summary>
        /// Only this constructor starts the tab enabled; the other leaves IsEnabled false until
        /// something sets it.
        /// </summary>
        public DoorLicensesVM() : this(new NullSecureEntryLicenseService())
        {
            isEnabled = true;
        }

        public DoorLicensesVM(ISecureEntryLicenseService secureEntryLicenseService)
        {
            this.secureEntryLicenseService = secureEntryLicenseService;

            // Dispose must remove this handler, or the singleton's event keeps this instance
            // reachable and keeps notifying it.
            DoorLicenseHandler.Instance.ActivatedDoorCountChanged += OnActivatedDoorCountChanged;
        }

        public string Title
        {
            get => string.Format(Resources.DoorLicensesTabTitle, AllocatedDoorLicenseCount);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public int ActivatedDoorCount
        {
            // Read live from the singleton, so OnActivatedDoorCountChanged only has to raise the
            // notification.
            get => DoorLicenseHandler.Instance.ActivatedDoorCount;
        }

        public int ExistingDoorCount
        {
            get => existingDoorCount;
            set => SetProperty(ref existingDoorCount, value);
        }

        public int AllocatedDoorLicenseCount
        {
            get => allocatedDoorLicenseCount;
            set
            {
                // Clipped to the existing door count: with 12 doors, assigning 8 stores 12.
                int clippedValue = Math.Max(value, ExistingDoorCount);

                // Side effects run only when the stored value changes; assigning the current value
                // leaves the pending value and any validation error as they are.
                if (SetProperty(ref allocatedDoorLicenseCount, clippedValue))
                {
                    DoorLicenseHandler.Instance.AllocatedDoorCount = allocatedDoorLicenseCount;

                    // The field is written directly, so the pending value is synced without
                    // running its validation, hence the explicit notifications below.
                    userAllocatedDoorLicenseCount = allocatedDoorLicenseCount;
                    ValidationError = null;

                    OnPropertyChanged(nameof(UserAllocatedDoorLicenseCount));
                    OnPropertyChanged(nameof(Title));
                    OnPropertyChanged(nameof(CanApply));
                    OnPropertyChanged(nameof(CanReset));
                    OnPropertyChanged(nameof(CanIncrementLicenseAllocation));
                    OnPropertyChanged(nameof(CanDecrementLicenseAllocation));
                }
            }
        }

        public int UserAllocatedDoorLicenseCount
        {
            get => userAllocatedDoorLicenseCount;
            set
            {
                SetProperty(ref userAllocatedDoorLicenseCount, value);

                // Values below the existing door count are kept but flagged: with 12 doors,
                // entering 10 sets the error and CanApply turns false.
                ValidationError = value < ExistingDoorCount ? Resources.DoorLicenseValidationMinValue : null;

                OnPropertyChanged(nameof(CanApply));
                OnPropertyChanged(nameof(CanReset));
                OnPropertyChanged(nameof(CanIncrementLicenseAllocation));
                OnPropertyChanged(nameof(CanDecrementLicenseAllocation));
            }
        }

        public bool IsDoorLicenseAllocationEdited
        {
            get => isDoorLicenseAllocationEdited;
            set
            {
                if (SetProperty(ref isDoorLicenseAllocationEdited, value))
                {
                    OnPropertyChanged(nameof(CanApply));
                    OnPropertyChanged(nameof(CanReset));
                }
            }
        }

        public string ValidationError
        {
            get => validationError;
            private set
            {
                if (SetProperty(ref validationError, value))
                {
                    OnPropertyChanged(nameof(HasValidationError));
                }
            }
        }

        public bool HasValidationError
        {
            get => !string.IsNullOrEmpty(ValidationError);
        }

        public bool CanApply
        {
            get
            {
                return userAllocatedDoorLicenseCount != allocatedDoorLicenseCount && !HasValidationError;
            }
        }

        public bool CanReset
        {
            get
            {
                // Reset is offered only after an edit that left the allocation away from the
                // estimate.
                return isDoorLicenseAllocationEdited && allocatedDoorLicenseCount != calculatedDoorLicenseCount;
            }
        }

        public bool CanIncrementLicenseAllocation
        {
            get
            {
                return UserAllocatedDoorLicenseCount < MaxDoorLicenseAllocationCount;
            }
        }

        public bool CanDecrementLicenseAllocation
        {
            get
            {
                // Decrement stops at zero, not at the existing door count; lower values show a
                // validation error instead.
                return UserAllocatedDoorLicenseCount > 0;
            }
        }

        public ICommand IncrementLicenseAllocationCommand
        {
            get => new RelayCommand(() =>
            {
                if (UserAllocatedDoorLicenseCount < MaxDoorLicenseAllocationCount)
                {
                    UserAllocatedDoorLicenseCount++;
                }
            });
        }

        public ICommand DecrementLicenseAllocationCommand
        {
            get => new RelayCommand(() =>
            {
                if (UserAllocatedDoorLicenseCount > 0)
                {
                    UserAllocatedDoorLicenseCount--;
                }
            });
        }

        public ICommand ApplyUserAllocatedDoorLicenseCountCommand
        {
            get => new RelayCommand(() =>
            {
                try
                {
                    // Set before the assignment so that CanReset, raised by the setter, already
                    // sees the edit.
                    IsDoorLicenseAllocationEdited = true;
                    AllocatedDoorLicenseCount = userAllocatedDoorLicenseCount;
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });
        }

        public ICommand ResetAllocatedDoorLicenseCountCommand
        {
            get => new RelayCommand(() =>
            {
                try
                {
                    IsDoorLicenseAllocationEdited = false;
                    // When the estimate equals the current allocation the setter changes nothing
                    // and raises nothing, hence the explicit notifications below.
                    AllocatedDoorLicenseCount = calculatedDoorLicenseCount;

                    OnPropertyChanged(nameof(CanApply));
                    OnPropertyChanged(nameof(CanReset));
                }
                catch (Exception ex)
                {
                    Tracker.Instance.TrackException(ex);
                }
            });
        }

        public async Task InitAsync(int calculatedDoorLicenseCount)
        {
            try
            {
                // Stored first so that the comparison below and a later Reset use the new
                // estimate.
                this.calculatedDoorLicenseCount = calculatedDoorLicenseCount;

                DoorLicensesResponse doorLicensesResponse = await secureEntryLicenseService.GetDoorLicenseStateAsync();

                // Must come before the allocation so that the setter's clipping uses the fetched
                // door count.
                ExistingDoorCount = doorLicensesResponse.ExistingDoorCount;

                AllocatedDoorLicenseCount = DoorLicenseHandler.Instance.AllocatedDoorCount;

                // A stored allocation that differs from the estimate counts as an edit, so
                // UpdateEstimatedDoorLicenseCount will not overwrite it.
                if (AllocatedDoorLicenseCount != calculatedDoorLicenseCount)
                {
                    IsDoorLicenseAllocationEdited = true;
                }

                Log.Debug($"Secure Entry license state - " +
                             $"Doors: {ExistingDoorCount}, Licenses: {AllocatedDoorLicenseCount}");
            }
            catch (SecureEntryDeviceManagementException ex)
            {
                // Only this service exception is handled, by disabling the tab; any other
                // exception reaches the caller awaiting InitAsync.
                Log.Error("Failed to retrieve Secure Entry license state. " + ex.Message);

                IsEnabled = false;
            }
        }

        public void UpdateEstimatedDoorLicenseCount(int count)
        {
            // Always stored, so Reset targets the latest estimate even while an edit blocks the
            // update below.
            calculatedDoorLicenseCount = count;

            if (!IsDoorLicenseAllocationEdited)
            {
                // Example with 15 existing doors and no edit: an estimate of 20 becomes the
                // allocation, while an estimate of 10 is clipped to 15.
                AllocatedDoorLicenseCount = count;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    DoorLicenseHandler.Instance.ActivatedDoorCountChanged -= OnActivatedDoorCountChanged;
                }

                disposedValue = true;
            }
        }

        void OnActivatedDoorCountChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(ActivatedDoorCount));
        }
    }
}
