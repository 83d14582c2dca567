using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Xml;

using Melviren.Common.Utilities;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents a class used to read a solver's supported properties filter file.
    /// </summary>
    [Serializable]
    public class SolverFilter
    {
        #region Variables
        Dictionary<PhysicsAnalysis, List<string>> propertyFiles;
        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of SolverFilter.
        /// </summary>
        public SolverFilter() {
            propertyFiles = new Dictionary<PhysicsAnalysis, List<string>>();
        }

        #endregion


        #region Static Methods

        /// <summary>
        /// Reads the meta data from the given XML file.
        /// </summary>
        /// <param name="fileName">XML file path to read from.</param>
        /// <returns>A dictionary containing a record (value) for every class of settings (key).</returns>
        internal static Dictionary<string, MetaClass> Read(string fileName) {
            // Fails early with the path in the exception so a bad filter entry is reported by name
            // rather than as a generic XML error.
            if (!File.Exists(fileName))
                throw new FileNotFoundException("The given filter file was not found!", fileName);

            Dictionary<string, MetaClass> result = new Dictionary<string, MetaClass>();


            // Create XML navigator
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so the filter file cannot pull in external
            // entities or files while being parsed.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XPathDocument doc;
            using (XmlReader reader = XmlReader.Create(fileName, settings)) {
                doc = new XPathDocument(reader);
            }
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator it = nav.Select("root/object");

            // Iterate through all the objects
            while (it.MoveNext()) {
                // Get the class name and create a new class record
                MetaClass cls;
                string className = it.Current.GetAttribute("class", "");
                // Several object elements may share a class name; their properties are merged into
                // one MetaClass record rather than replacing it.
                if (result.ContainsKey(className)) {
                    cls = result[className];
                }
                else {
                    cls = new MetaClass(className);
                    result.Add(className, cls);
                }


                // Find all properties for this class
                XPathNodeIterator propIterator = it.Current.Select("./properties");
                // Assumes each object has a properties child; the iterator's Current is used
                // without checking the MoveNext result.
                propIterator.MoveNext();
                XPathNodeIterator eleIterator = propIterator.Current.SelectChildren(XPathNodeType.Element);
                foreach (XPathNavigator node in eleIterator) {
                    MetaProperty prop = new MetaProperty();

                    // Retrieve the property definition
                    prop.Name = node.Name;
                    prop.Category = node.GetAttribute("group", "");
                    string priority = node.GetAttribute("priority", "");
                    // The priority attribute must be an integer string; Convert.ToInt32 throws on
                    // non-numeric text and returns zero for a null string.
                    prop.Priority = Convert.ToInt32(priority);

                    cls.Add(prop);


                    // Extract all the attributes, if any
                    XPathNodeIterator attributeNodes = node.SelectChildren("Attribute", "");
                    while (attributeNodes.MoveNext()) {
                        string attrName = attributeNodes.Current.GetAttribute("Name", "");
                        string attrValue = attributeNodes.Current.Value;

                        // Indexer assignment means a repeated attribute Name keeps the last value
                        // instead of throwing.
                        prop.Attributes[attrName] = attrValue;
                    }
                }


                // Sorted after every object so a class merged from several objects stays ordered
                // as properties accumulate.
                cls.Sort();
            }

            return result;
        }

        #endregion


        #region Functions

        /// <summary>
        /// Adds a supported property file path for the given physics - analysis type.
        /// </summary>
        /// <param name="type">Supported physics-analysis combination.</param>
        /// <param name="filePath">File path to use.</param>
        public void AddSupportedPropertiesFile(PhysicsAnalysis type, string filePath) {
            // Variables such as %VAR% are expanded before the rooted check, so an expanded
            // absolute path is not rebased.
            filePath = Environment.ExpandEnvironmentVariables(filePath);

            if (!Path.IsPathRooted(filePath)) {
                // Try to determine the path relatively
                filePath = Path.Combine(PathHelper.WorkbenchBinDirectory, filePath);
                // GetFullPath normalises segments like ".." so the duplicate check below compares
                // canonical paths.
                filePath = Path.GetFullPath(filePath);
            }

            // Thrown here so the inventory loader can skip just this file without dropping the
            // solver.
            if (!File.Exists(filePath))
                throw new FileNotFoundException("The given filter file could not be found!", filePath);

            if (!propertyFiles.ContainsKey(type))
                propertyFiles.Add(type, new List<string>());

            // The same file listed twice for one physics-analysis pair is stored only once.
            if (!propertyFiles[type].Contains(filePath))
                propertyFiles[type].Add(filePath);
        }

        /// <summary>
        /// Gets the list of XML file paths associated to the given analysis physics.
        /// </summary>
        /// <param name="type">Type of the desired filter.</param>
        /// <returns>List of XML file paths.</returns>
        internal List<string> GetFilesForType(PhysicsAnalysis type) {
            // Returns an empty list for unknown pairs so callers can iterate without a null check;
            // note the known-pair list is the live internal one.
            if (!propertyFiles.ContainsKey(type))
                return new List<string>();

            return propertyFiles[type];
        }

        #endregion
    }
}
