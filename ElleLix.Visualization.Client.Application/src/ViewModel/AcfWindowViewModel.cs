namespace ElleLix.Visualization.Client.Application.ViewModel
{
    using System;
    using System.ComponentModel;
    using Prism.Events;

    /// <summary>
    /// The data context of a layout window: the layout it shows.
    /// </summary>
    public sealed class AcfWindowViewModel : INotifyPropertyChanged, IDisposable
    {
        private Layout.Model.Layout layout;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcfWindowViewModel"/> class.
        /// </summary>
        /// <param name="layout">The layout the window shows.</param>
        /// <param name="eventAggregator">The events of the view app.</param>
        /// <param name="galaxyName">The name of the repository the view app belongs to.</param>
        public AcfWindowViewModel(Layout.Model.Layout layout, IEventAggregator eventAggregator, string galaxyName)
        {
            this.layout = layout;
            this.EventAggregator = eventAggregator;
            this.GalaxyName = galaxyName;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the layout the window shows.
        /// </summary>
        public Layout.Model.Layout Layout
        {
            get
            {
                return this.layout;
            }

            set
            {
                this.layout = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(this.Layout)));
            }
        }

        /// <summary>
        /// Gets the events of the view app.
        /// </summary>
        public IEventAggregator EventAggregator { get; private set; }

        /// <summary>
        /// Gets the name of the repository the view app belongs to.
        /// </summary>
        public string GalaxyName { get; }

        /// <summary>
        /// Lets go of the layout and the events; the window has closed.
        /// </summary>
        public void Dispose()
        {
            this.PropertyChanged = null;
            this.layout = null;
            this.EventAggregator = null;
        }
    }
}
