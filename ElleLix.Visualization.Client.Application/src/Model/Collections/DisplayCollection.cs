namespace ElleLix.Visualization.Client.Application.Model.Collections
{
    using System;
    using System.Collections.Concurrent;

    /// <summary>
    /// The displays of a view app, by name.
    /// </summary>
    public class DisplayCollection
    {
        private readonly ConcurrentDictionary<string, Display> displays = new ConcurrentDictionary<string, Display>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayCollection"/> class.
        /// </summary>
        /// <param name="owner">The app the displays belong to.</param>
        public DisplayCollection(App owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Gets the app the displays belong to.
        /// </summary>
        public App Owner { get; }

        /// <summary>
        /// Gets the display of the given name; null when there is none.
        /// </summary>
        public Display this[string name]
        {
            get
            {
                Display display;
                return name != null && this.displays.TryGetValue(name, out display) ? display : null;
            }
        }

        /// <summary>
        /// Adds the display unless one of its name is there already; returns the one kept.
        /// </summary>
        public Display GetOrAdd(Display display)
        {
            return this.displays.GetOrAdd(display.Name, display);
        }

        /// <summary>
        /// Removes every display.
        /// </summary>
        public void Clear()
        {
            this.displays.Clear();
        }
    }
}
