namespace CameraAssistantExtension.Speaker.Legacy
{
    /// <summary>
    /// Pairs a display name with any value for the legacy drag list.
    /// </summary>
    internal class DragListBox
    {
        public DragListBox(object value, string name)
        {
            this.Value = value;
            this.Name = name;
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get; set; }
    }
}
