namespace ElleLix.Visualization.Client.Application.Model
{
    using ElleLix.Client.ViewApp.CommonTypes;

    /// <summary>
    /// A display of the view app as stored: its name, XAML and size.
    /// </summary>
    public class Display
    {
        /// <summary>
        /// Gets or sets the name that identifies the display.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the owning object the display is shown for.
        /// </summary>
        public string OwningObject { get; set; }

        /// <summary>
        /// Gets or sets the XAML of the display's root element.
        /// </summary>
        public string XamlElement { get; set; }

        /// <summary>
        /// Gets or sets the content type the display is placed by.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the kind of content the display holds.
        /// </summary>
        public ContentType DisplayContentType { get; set; }

        /// <summary>
        /// Gets or sets the width; NaN when the display sizes to its content.
        /// </summary>
        public double Width { get; set; } = double.NaN;

        /// <summary>
        /// Gets or sets the height; NaN when the display sizes to its content.
        /// </summary>
        public double Height { get; set; } = double.NaN;
    }
}
