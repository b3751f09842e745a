using System.Collections.Generic;
using ElleLix.Client.ViewApp.CommonTypes;

namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Represents the content to show in, or hide from, a pane and where to find that pane.
    /// </summary>
    public sealed class ShowInPaneParameters : ShowContentParametersBase
    {
        /// <summary>
        /// Gets or sets the name of the content.
        /// </summary>
        public string Content { get; set; }

        /// <summary>
        /// Gets or sets the name of the pane.
        /// </summary>
        public string Pane { get; set; }

        /// <summary>
        /// Gets or sets the nested pane path, in the form "Pane&amp;item\Pane".
        /// </summary>
        public string PanePath { get; set; }

        /// <summary>
        /// Gets or sets the id of the layout that holds the pane.
        /// </summary>
        public string LayoutId { get; set; }

        /// <summary>
        /// Gets or sets the content type that selects the pane.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets where to look for the pane when no layout is given.
        /// </summary>
        public SearchScope SearchScope { get; set; }

        /// <summary>
        /// Gets or sets the name the content is shown under.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets how the content was asked for.
        /// </summary>
        public ContentFilledMode FillMode { get; set; } = ContentFilledMode.Default;

        /// <summary>
        /// Gets or sets the owning object of the content.
        /// </summary>
        public string OwningObject { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the contents of a shown layout take its owning object.
        /// </summary>
        public bool OverrideChildOwningObject { get; set; }

        /// <summary>
        /// Gets or sets the property values that override those of the content.
        /// </summary>
        public IDictionary<string, IPropertyValue> ContentOverrides { get; set; }

        /// <summary>
        /// Gets or sets the friendly name of the display.
        /// </summary>
        public string ContentDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the id of the item of a multi-content pane to show the content in.
        /// </summary>
        public string ContentId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the shown content becomes the active one.
        /// </summary>
        public bool ActivateContent { get; set; } = true;
    }
}
