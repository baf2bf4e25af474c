/*
 * Loads vehicles from an XML document and checks XML text against an XSD schema.
 * LoadAvailableVehicles passes each vehicle element to VehicleFactory in document order.
 * ValidateXml parses both strings with DTDs prohibited and no resolver, so external references are
 * not fetched, then validates the parsed document.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using Alrano.CanModule.Factories;
using Alrano.CanModule.Models;

namespace Alrano.CanModule.Helpers
{
    internal static class XmlParser
    {
        internal static Collection<Vehicle> LoadAvailableVehicles(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                throw new ArgumentNullException("xmlDoc");
            }
            var availableVehicles = new Collection<Vehicle>();
            // GetElementsByTagName matches vehicle elements at any depth, nested ones included.
            foreach (XmlNode node in xmlDoc.GetElementsByTagName("vehicle"))
            {
                availableVehicles.Add(VehicleFactory.Build(node)); 
            }
            return availableVehicles;
        }

        internal static bool ValidateXml(string xml, string xmlSchema)
        {
            if (xml == null)
            {
                throw new ArgumentNullException("xml");
            }
            if (xmlSchema == null)
            {
                throw new ArgumentNullException("xmlSchema");
            }
            var readerSettings = new XmlReaderSettings
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
            XDocument xDocument;
            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xml), readerSettings))
            {
                xDocument = XDocument.Load(xmlReader);
            }

            var schemas = new XmlSchemaSet {XmlResolver = null};
            using (XmlReader schReader = XmlReader.Create(new StringReader(xmlSchema), readerSettings))
            {
                // With a null handler, XmlSchema.Read throws on a malformed schema instead of
                // reporting it.
                schemas.Add(XmlSchema.Read(schReader, null));
            }
            try
            {
                xDocument.Validate(schemas, null);
            }
            catch (XmlSchemaValidationException ex)
            {
                // The exception is rebuilt from its message and inner exception only, so the
                // caller does not get the line and position it carried.
                throw new XmlSchemaValidationException(ex.Message, ex.InnerException);
            }
            // Validation with a null handler throws on errors, so failure surfaces as an exception
            // and this method never returns false.
            return true;
        }
    }
}
