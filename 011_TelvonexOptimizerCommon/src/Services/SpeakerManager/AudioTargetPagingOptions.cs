namespace Telvonex.OptimizerCommon.Services.SpeakerManager
{
    public class AudioTargetPagingOptions
    {
        /// <summary>
        /// One shared instance; its setters are public, so changing it changes every user of Empty.
        /// </summary>
        public static AudioTargetPagingOptions Empty { get; } = new AudioTargetPagingOptions();

        /// <summary>
        /// Gets or sets whether the audio target allows visual profile to be used.
        /// </summary>
        /// <remarks>
        /// When set to true, but the <see cref="VisualProfileId"/> is set to null,
        /// the audio target can use the default visual profile (if any).
        /// </remarks>
        public bool AllowVisualProfile { get; set; }

        /// <summary>
        /// Gets or sets the visual profile Id to be used.
        /// </summary>
        /// <remarks>
        /// It must be set and <see cref="AllowVisualProfile"/> must be sent to true to have effect.
        /// </remarks>
        public int? VisualProfileId { get; set; }

        /// <summary>
        /// Gets or sets a custom text instead of the one in the visual profile.
        /// </summary>
        public string CustomText { get; set; }

        /// <summary>
        /// Value equality over all three properties; CustomText compares ordinally and null equals
        /// only null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is AudioTargetPagingOptions options &&
                   AllowVisualProfile == options.AllowVisualProfile &&
                   VisualProfileId == options.VisualProfileId &&
                   CustomText == options.CustomText;
        }

        /// <summary>
        /// Hashes the same three properties as Equals, so equal options hash alike; a null
        /// CustomText hashes as zero.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -1354441274;
            hashCode = hashCode * -1521134295 + AllowVisualProfile.GetHashCode();
            hashCode = hashCode * -1521134295 + VisualProfileId.GetHashCode();
            hashCode = hashCode * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(CustomText);
            return hashCode;
        }
    }
}
