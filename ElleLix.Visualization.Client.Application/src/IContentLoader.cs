namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Loads layouts and displays by name.
    /// </summary>
    public interface IContentLoader
    {
        /// <summary>
        /// Loads a layout; null when it cannot be loaded.
        /// </summary>
        ContentInfo LoadLayout(string name);

        /// <summary>
        /// Gets a display or layout; a placeholder when it is missing.
        /// </summary>
        ContentInfo GetContent(string contentName);

        /// <summary>
        /// Gets a display or layout for an owning object; a placeholder when it is missing.
        /// </summary>
        ContentInfo GetContent(string contentName, string owningObject);

        /// <summary>
        /// Loads a layout to show in a window; a missing-layout placeholder when it cannot be loaded.
        /// </summary>
        ContentInfo GetTopLevelLayoutInfo(string layoutName);
    }
}
