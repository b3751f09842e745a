using System;
using System.ComponentModel;
using System.Globalization;
using ElleLix.Visualization.Client.Application.Properties;

namespace ElleLix.Visualization.Client.Application.Model
{
    /// <summary>
    /// This class allows localize the string read from FDL file.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class CustomDescriptionAttribute : DescriptionAttribute
    {
        private bool isLoaded;
        private readonly string descriptionID = string.Empty;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="descriptionID">The description ID.</param>
        public CustomDescriptionAttribute(string descriptionID) :
            base(descriptionID)
        {
            this.isLoaded = false;
            this.descriptionID = descriptionID;
        }

        ///<inheritdoc />
        public override string Description
        {
            get
            {
                // The first read replaces the ID with the resource string for the culture current
                // at that moment and keeps it, so later culture changes are not picked up. If no
                // resource exists for the ID, GetString returns null.
                if (!this.isLoaded)
                {
                    this.isLoaded = true;
                    this.DescriptionValue = Resources.ResourceManager.GetString(DescriptionValue, CultureInfo.CurrentCulture);
                }

                return base.Description;
            }
        }

        /// <summary>
        /// Gets the Description id of the attribute.
        /// </summary>
        public string DescriptionID
        {
            get
            {
                return this.descriptionID;
            }
        }
    }
}
