/*
 * A named layout of screens for one device type, kept in order with the first screen as primary,
 * and read from or written to XML. Loading validates the document against an embedded schema,
 * rebuilds the screens, and then links each relationship to its neighbor by name, so relationships
 * are only usable once Deserialize finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Client.Application.Properties;
using ElleLix.Visualization.Common.Model;

namespace ElleLix.Visualization.Client.Application.Model
{
    public sealed class ScreenProfile
    {
        private static readonly Lazy<List<System.Xml.Schema.XmlSchemaSet>> Schemas = SchemaHelper.LoadSchema(
            Resources.ScreenProfileSchema);

        private readonly IList<Screen> screens = new List<Screen>();

        public ScreenProfile(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Passes an empty name so that Deserialize takes the name from the element.
        /// </summary>
        internal ScreenProfile(XElement element)
            : this(string.Empty)
        {
            Deserialize(element);
        }

        public string Name { get; set; }

        public ScreenProfileDeviceType DeviceType { get; set; }

        public ICollection<Screen> Screens => screens;

        /// <summary>
        /// The primary screen is whichever screen is first, or null when there are none. Setting it
        /// moves that screen to the front and throws if the screen is not in the profile.
        /// </summary>
        public Screen Primary
        {
            get => screens.FirstOrDefault();
            set
            {
                if (!screens.Contains(value))
                {
                    throw new InvalidOperationException("Screen does not belong to profile");
                }

                if (!ReferenceEquals(screens[0], value))
                {
                    screens.Move(screens.IndexOf(value), 0);
                }
            }
        }

        public void Init()
        {
            Screens.Add(new Screen(this)
                {
                    Name = Resources.InitialScreen_Name, 
                    HasTaskbar = DeviceType == ScreenProfileDeviceType.StandardMonitor
                });
        }

        public void Save(Stream stream)
        {
            var document = new XDocument();

            document.Add(Serialize());

            document.Save(stream);
        }

        /// <summary>
        /// A document that fails validation comes back null and is reported as a serialization
        /// error; a valid one replaces the screens.
        /// </summary>
        public void Load(Stream stream)
        {
            XDocument document = SchemaHelper.LoadAndValidateDocument(stream, Schemas.Value);
            if (document == null)
            {
                throw new ScreenProfilesSerializationException("Invalid screen profile definition.");
            }

            Deserialize(document.Root);
        }

        internal XElement Serialize()
        {
            return new XElement(
                "Profile", 
                Screens.Select(s => s.Serialize()),
                new XAttribute("Name", Name),
                new XAttribute("DeviceType", DeviceType.ToString()));
        }

        /// <summary>
        /// A name that is already set is kept over the element's. Enum.Parse throws on a missing or
        /// unknown device type, and Single throws when a neighbor name matches no screen or
        /// several.
        /// </summary>
        internal void Deserialize(XElement element)
        {
            if (String.IsNullOrEmpty(Name))
            {
                Name = (string)element.Attribute("Name");
            }
            DeviceType = (ScreenProfileDeviceType)Enum.Parse(typeof(ScreenProfileDeviceType), (string)element.Attribute("DeviceType"));
            Screens.Clear();
            Screens.AddRange(element.Elements("Screen").Select(e => new Screen(this, e)));
            foreach (var relationship in Screens.SelectMany(s => s.Relationships))
            {
                relationship.Neighbor = Screens.Single(s => s.Name == relationship.NeighborName);
            }
        }
    }
}
