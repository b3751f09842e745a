namespace ElleLix.Visualization.Client.Application
{
    /// <summary>
    /// Supplies the displays of the view app that are not yet in its display collection.
    /// </summary>
    public interface IContentProvider
    {
        /// <summary>
        /// Gets the display of the given name; null when there is none.
        /// </summary>
        Model.Display GetDisplay(string displayName);

        /// <summary>
        /// Gets the name of the entity with the given id.
        /// </summary>
        string GetEntityNameFromID(string entityId);

        /// <summary>
        /// Gets the name of the layout that defines the given dotted display name.
        /// </summary>
        string GetDefiningLayoutName(string displayName);
    }
}
