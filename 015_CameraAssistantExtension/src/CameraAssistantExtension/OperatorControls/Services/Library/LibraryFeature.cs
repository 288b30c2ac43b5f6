using Telvonex.Osc.Data;

namespace CameraAssistantExtension.OperatorControls.Services.Library
{
    /// <summary>
    /// Library entry; editable features are always visible regardless of the stored flag.
    /// </summary>
    public class LibraryFeature
    {
        private bool visible;

        public LibraryFeature(Feature feature = null)
        {
            Feature = feature;
        }

        public Feature Feature { get; set; }

        public bool Editable { get; set; }

        public bool Visible { get => Editable || visible; set => visible = value; }
    }
}
