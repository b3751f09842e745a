/*
 * An ordered set of screen profiles with one marked as default, saved to and loaded from a single
 * XML document. Each profile is serialized by ScreenProfile, and the default is stored by name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Client.Application.Properties;
using ElleLix.Visualization.Common.Model;

namespace ElleLix.Visualization.Client.Application.Model
{
    public sealed class ScreenProfileCollection : System.Collections.ObjectModel.Collection<ScreenProfile>
    {
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1311:StaticReadonlyFieldsMustBeginWithUpperCaseLetter", Justification = "Static read-only fields are not constants")]
        private static readonly System.Lazy<List<System.Xml.Schema.XmlSchemaSet>> schemas = SchemaHelper.LoadSchema(Resources.ScreenProfilesSchema);

        public ScreenProfile DefaultProfile { get; set; }

        public void Save(Stream stream)
        {
            var document = new XDocument();

            document.Add(Serialize());

            document.Save(stream);
        }

        public void Load(Stream stream)
        {
            XDocument document = SchemaHelper.LoadAndValidateDocument(stream, schemas.Value);
            if (document == null)
            {
                throw new ScreenProfilesSerializationException("Invalid screen profile collection definition.");
            }

            this.Deserialize(document.Root);
        }

        /// <summary>
        /// DefaultProfile must be set before saving, since its name is read here.
        /// </summary>
        internal XElement Serialize()
        {
            return new XElement(
                "ScreenProfileCollection",
                Items.Select(s => s.Serialize()),
                new XAttribute("DefaultProfile", DefaultProfile.Name));
        }

        /// <summary>
        /// Profiles are appended, so loading into a non-empty collection keeps the old ones. The
        /// default is the first profile with the stored name, else the first profile; an empty
        /// document makes First throw.
        /// </summary>
        internal void Deserialize(XElement element)
        {
            this.AddRange(element.Elements("Profile").Select(e => new ScreenProfile(e)));
            DefaultProfile = this.FirstOrDefault(p => p.Name == (string)element.Attribute("DefaultProfile")) ?? this.First();
        }
    }
}
