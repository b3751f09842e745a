// Stand-in for the client common library's SchemaHelper: compiles XSD text once, on first use,
// and loads an XML document that must be well formed and valid against every given schema set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace ElleLix.Visualization.Client.Common
{
    public static class SchemaHelper
    {
        public static Lazy<List<XmlSchemaSet>> LoadSchema(string schema)
        {
            return new Lazy<List<XmlSchemaSet>>(() =>
            {
                var schemaSet = new XmlSchemaSet();
                using (var reader = XmlReader.Create(new StringReader(schema)))
                {
                    schemaSet.Add(null, reader);
                }

                schemaSet.Compile();
                return new List<XmlSchemaSet> { schemaSet };
            });
        }

        /// <summary>Returns null when the document is not well formed or fails a schema.</summary>
        public static XDocument LoadAndValidateDocument(Stream stream, IEnumerable<XmlSchemaSet> schemas)
        {
            ThrowHelper.ThrowIfArgumentNull(stream, "stream");
            ThrowHelper.ThrowIfArgumentNull(schemas, "schemas");

            XDocument document;
            try
            {
                document = XDocument.Load(stream);
            }
            catch (XmlException)
            {
                return null;
            }

            bool valid = true;
            foreach (var schemaSet in schemas)
            {
                document.Validate(schemaSet, (sender, e) =>
                {
                    if (e.Severity == XmlSeverityType.Error)
                    {
                        valid = false;
                    }
                });
            }

            return valid ? document : null;
        }
    }
}
