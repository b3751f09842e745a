namespace ElleLix.Visualization.Client.Application.Model
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Data;

    /// <summary>
    /// ContextPropertyAttribute is an attribute that should be attached to each dependency property of 
    /// a view object which requires context support.
    /// ElleLix XAML language is facilitated by using AttachedProperty and defining them.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1019:DefineAccessorsForAttributeArguments")]
    [System.AttributeUsage(System.AttributeTargets.Property)]
    public sealed class ContextPropertyAttribute : System.Attribute
    {
        /// <summary>
        /// Flag if the context is enabled or not
        /// </summary>
        /// <value>true/false</value>
        public bool Enabled { get; }
        /// <summary>
        /// Binding mode for view
        /// </summary>
        /// <value> mode </value>
        public BindingMode BindingMode { get; }
        /// <summary>
        /// Shared value name
        /// </summary>
        /// <value>shared value</value>
        public string SharedValueName { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextPropertyAttribute"/> class.
        /// </summary>
        /// <param name="bindingMode">The <see cref="BindingMode"/> </param>
        /// <param name="propertyName">Name of the <paramref name="propertyName"/> </param>
        /// <param name="contextEnabled">if set to <c>true</c> [context enabled].</param>
        public ContextPropertyAttribute(BindingMode bindingMode, string propertyName, bool contextEnabled = true)
        {
            // The mode is stored as given, so BindingMode.Default stays Default and is not
            // resolved here.
            this.BindingMode = bindingMode;
            this.SharedValueName = propertyName;
            this.Enabled = contextEnabled;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextPropertyAttribute"/> class.
        /// </summary>
        /// <param name="direction">The <see cref="Direction"/> </param>
        /// <param name="propertyName">Name of the <paramref name="propertyName"/> </param>
        /// <param name="contextEnabled">if set to <c>true</c> [context enabled].</param>
        public ContextPropertyAttribute(Direction direction, string propertyName, bool contextEnabled = true)
        {
            // In maps to OneWay and Out to OneWayToSource; every other value, including undefined
            // enum values, maps to TwoWay.
            switch (direction)
            {
                case Direction.In:
                    this.BindingMode = BindingMode.OneWay;
                    break;
                case Direction.Out:
                    this.BindingMode = BindingMode.OneWayToSource;
                    break;
                default:
                    this.BindingMode = BindingMode.TwoWay;
                    break;
            }
            this.SharedValueName = propertyName;
            this.Enabled = contextEnabled;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContextPropertyAttribute"/> class.
        /// This constructor is used when ContextPropertyAttribute is used with some other 
        /// attribute such as BindableAttribute and there is no shared value to map to.
        /// </summary>
        /// <param name="bindingMode">The <see cref="BindingMode"/> </param>
        /// <param name="contextEnabled">if set to <c>true</c> [context enabled].</param>
        public ContextPropertyAttribute(BindingMode bindingMode, bool contextEnabled = true)
        {
            this.BindingMode = bindingMode;
            // A null SharedValueName marks a property with no shared value to map to; readers of
            // the attribute must allow for it.
            this.SharedValueName = null;
            this.Enabled = contextEnabled;
        }
    }
}
