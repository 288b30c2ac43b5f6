/*
 * Keeps a camera view item's settings in memory and mirrors each one into the platform's view item
 * property store as a string. PropertiesLoaded reads every stored key back with GetProperty and
 * falls back to a default whenever a key is missing or empty. Each public property setter updates
 * its field, writes the same key with SetProperty and then calls SaveProperties, so every change
 * is persisted straight away. GenerateViewItemWpfUserControl hands this manager to the WPF
 * control, which reads and writes settings through these properties. Boolean settings are stored
 * as the strings "true" and "false".
 */
using PelreTro.Client.Data;
using System;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace PelreTro.Client
{
    /// <summary>
    /// This class facilitates the communication between the WPF user control and the Integration plugin.
    /// On view load, PropertiesLoaded is called to initialize the relevant values and State and Data Properties are saved to XProtect.
    /// </summary>
    public class ZalmeLixViewItemManager : ViewItemManager
    {
        private Item _selectedCamera;
        /// <summary>
        /// Starts as Ceiling, but PropertiesLoaded replaces it with Wall when no mount is stored,
        /// so Ceiling only holds until the first load.
        /// </summary>
        private string _CameraMount = CameraMountDescription.AsString(DeviceMount.Ceiling);
        private string _CameraModel = "";
        /// <summary>
        /// This field and the other uninitialised strings below stay null until PropertiesLoaded
        /// assigns them.
        /// </summary>
        private string _CameraView;
        private string _Identifier;
        private bool _CameraViewCheckBox;
        private string _CustomTransform;
        private string _Position = "";
        private string _RollPitch = "";
        private string _SelectedTransform;
        private bool _WideView;

        public ZalmeLixViewItemManager() : base("ZalmeLixViewItemManager")
        {
        }

        #region Overrides of ViewItemManager

        /// <summary>
        /// Called when properties are loaded for the view item so that manager can initialize.
        /// </summary>
        public override void PropertiesLoaded()
        {
            // Holds the FQID XML that the SelectedCamera setter writes; when the value is empty,
            // _selectedCamera keeps its previous value, which is null on a new manager.
            string fqidProperty = GetProperty(VideoOS.Platform.ClientControl.EmbeddedCameraFQIDProperty);
            if (!string.IsNullOrEmpty(fqidProperty))
            {
                // Rebuilds the FQID from its stored XML so the camera item can be looked up in the
                // platform configuration.
                FQID _selectedCameraFQID = new FQID(fqidProperty);
                _selectedCamera = Configuration.Instance.GetItem(_selectedCameraFQID);
            }

            string cameraMount = GetProperty("CameraMount");
            if (!string.IsNullOrEmpty(cameraMount))
            {
                _CameraMount = cameraMount;
            }
            else
            {
                // A missing or empty mount falls back to Wall, which differs from the field's
                // Ceiling initialiser.
                _CameraMount = CameraMountDescription.AsString(DeviceMount.Wall);
            }

            string cameraModel = GetProperty("CameraModel");
            if (!string.IsNullOrEmpty(cameraModel))
            {
                _CameraModel = cameraModel;
            }
            else
            {
                _CameraModel = "";
            }

            string cameraView = GetProperty("CameraView");
            if (!string.IsNullOrEmpty(cameraView))
            {
                _CameraView = cameraView;
            }
            else
            {
                // A missing or empty view falls back to the Normal view type.
                _CameraView = ViewTypeDescription.AsString(ViewType.Normal);
            }

            string cameraViewCheckBox = GetProperty("CameraViewCheckBox");
            if (!string.IsNullOrEmpty(cameraViewCheckBox))
            {
                // string.Equals is ordinal and case-sensitive, so only exactly "true" gives true;
                // "True" or any other text reads as false.
                if(cameraViewCheckBox.Equals("true"))
                {
                    _CameraViewCheckBox = true;
                }
                else
                {
                    _CameraViewCheckBox = false;
                }
            }
            else
            {
                _CameraViewCheckBox = false;
            }

            // From here on, a missing value becomes "" rather than null, so these string fields
            // are never null once PropertiesLoaded has run.
            string customTransform = GetProperty("CustomTransform");
            if (!string.IsNullOrEmpty(customTransform))
            {
                _CustomTransform = customTransform;
            }
            else
            {
                _CustomTransform = "";
            }

            string identifier = GetProperty("Identifier");
            if (!string.IsNullOrEmpty(identifier))
            {
                _Identifier = identifier;
            }
            else
            {
                _Identifier = "";
            }

            string position = GetProperty("Position");
            if (!string.IsNullOrEmpty(position))
            {
                _Position = position;
            }
            else
            {
                _Position = "";
            }

            string rollPitch = GetProperty("RollPitch");
            if (!string.IsNullOrEmpty(rollPitch))
            {
                _RollPitch = rollPitch;
            }
            else
            {
                _RollPitch = "";
            }

            string selectedTransform = GetProperty("SelectedTransform");
            if (!string.IsNullOrEmpty(selectedTransform))
            {
                _SelectedTransform = selectedTransform;
            }
            else
            {
                _SelectedTransform = "";
            }

            string wideView = GetProperty("WideView");
            if (!string.IsNullOrEmpty(wideView))
            {
                // Same exact, case-sensitive match as CameraViewCheckBox; the setter below only
                // ever writes "true" or "false".
                if (wideView.Equals("true"))
                {
                    _WideView = true;
                }
                else
                {
                    _WideView = false;
                }
            }
            else
            {
                _WideView = false;
            }

            
        }

        /// <summary>
        /// Called when item is created so that the WPF user control can be generated.
        /// </summary>
        /// <returns>The WPF frontend desired for this type.</returns>
        public override ViewItemWpfUserControl GenerateViewItemWpfUserControl()
        {
            // With no camera selected, the properties are reloaded before the control is built,
            // which overwrites every field with the stored values. If no camera was ever saved,
            // SelectedCamera is still null and the control is created anyway.
            if (SelectedCamera == null)
            {
                PropertiesLoaded();
            }

            // The control gets this manager itself, so its changes go through the setters below
            // and are saved.
            return new ZalmeLixViewItemWpfUserControl(this);
        }

        #endregion

        #region Custom Properties
        ///<summary> 
        ///A data property that stores the currently selected camera
        ///</summary> 
        public Item SelectedCamera
        {
            get
            {
                return _selectedCamera;
            }
            set
            {
                _selectedCamera = value;
                // Reads value.FQID, so the setter needs a non-null item. It stores the FQID as
                // XML, the form that PropertiesLoaded parses back with new FQID.
                SetProperty(VideoOS.Platform.ClientControl.EmbeddedCameraFQIDProperty, _selectedCamera.FQID.ToXmlNode().OuterXml);
                // Saving on every set persists the selection at once rather than waiting for a
                // later save.
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the CameraMount
        ///</summary> 
        public string CameraMount
        {
            get
            {
                return _CameraMount;
            }
            set
            {
                _CameraMount = value;
                // The value is stored as given; an empty mount written here comes back as Wall the
                // next time PropertiesLoaded runs.
                SetProperty("CameraMount", _CameraMount);
                SaveProperties();

            }
        }

        ///<summary> 
        ///A state property that represents the CameraModel
        ///</summary> 
        public string CameraModel
        {
            get
            {
                return _CameraModel;
            }
            set
            {
                _CameraModel = value;
                // An empty model stays empty on reload, since PropertiesLoaded defaults this key
                // to "".
                SetProperty("CameraModel", _CameraModel);
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the CameraView
        ///</summary> 
        public string CameraView
        {
            get
            {
                return _CameraView;
            }
            set
            {
                _CameraView = value;
                // An empty view written here comes back as the Normal view type on the next load.
                SetProperty("CameraView", _CameraView);
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the CameraViewCheckBox
        ///</summary> 
        public bool CameraViewCheckBox
        {
            get
            {
                return _CameraViewCheckBox;
            }
            set
            {
                _CameraViewCheckBox = value;
                // Writes the lowercase strings that PropertiesLoaded's exact "true" comparison
                // expects, so the flag survives a save and reload.
                if(_CameraViewCheckBox)
                    SetProperty("CameraViewCheckBox", "true");
                else
                    SetProperty("CameraViewCheckBox", "false");
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the CustomTransform
        ///</summary> 
        public string CustomTransform
        {
            get
            {
                return _CustomTransform;
            }
            set
            {
                _CustomTransform = value;
                // Stored as a plain string; the manager does not parse or check its format.
                SetProperty("CustomTransform", _CustomTransform);
                SaveProperties();

            }
        }

        ///<summary> 
        ///A state property that represents the Identifier
        ///</summary> 
        public string Identifier
        {
            get
            {
                return _Identifier;
            }
            set
            {
                _Identifier = value;
                // An empty identifier round-trips as "" through PropertiesLoaded.
                SetProperty("Identifier", _Identifier);
                SaveProperties();

            }
        }

        ///<summary> 
        ///A state property that represents the Position
        ///</summary> 
        public string Position
        {
            get
            {
                return _Position;
            }
            set
            {
                _Position = value;
                // Stored as an unparsed string; on reload an empty value comes back as "".
                SetProperty("Position", _Position);
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the RollPitch
        ///</summary> 
        public string RollPitch
        {
            get
            {
                return _RollPitch;
            }
            set
            {
                _RollPitch = value;
                // Stored as an unparsed string, like Position, and restored as "" when empty.
                SetProperty("RollPitch", _RollPitch);
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the SelectedTransform
        ///</summary> 
        public string SelectedTransform
        {
            get
            {
                return _SelectedTransform;
            }
            set
            {
                _SelectedTransform = value;
                // Persisted at once; on reload an empty value comes back as "".
                SetProperty("SelectedTransform", _SelectedTransform);
                SaveProperties();
            }
        }

        ///<summary> 
        ///A state property that represents the WideView
        ///</summary> 
        public bool WideView
        {
            get
            {
                return _WideView;
            }
            set
            {
                _WideView = value;
                // Uses the same "true"/"false" encoding as CameraViewCheckBox, so PropertiesLoaded
                // restores it exactly.
                if (_WideView)
                    SetProperty("WideView", "true");
                else
                    SetProperty("WideView", "false");
                SaveProperties();
            }
        }
        #endregion
    }
}
