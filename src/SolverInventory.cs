using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.IO;
using System.Xml;
using System.Reflection;
using Melviren.Common.Utilities;
using System.Diagnostics;

namespace Melmedex.SolverManager.ServerLib
{
    /// <summary>
    /// Represents an inventory from which to retrieve installed solver proxies.
    /// </summary>
    public class SolverInventory : MarshalByRefObject
    {
        #region Class Fields

        /// <summary>
        /// XML file used to initialize
        /// </summary>
        string inventoryXmlFile;
        Dictionary<string, SolverProxy> solverProxies;

        #endregion



        #region Constructors


        /// <summary>
        /// Initializes a new instance of SolverInventory.
        /// </summary>
        public SolverInventory() {
            solverProxies = new Dictionary<string, SolverProxy>();
        }

        #endregion



        #region Overridables

        /// <summary>
        /// Override of InitializeLifetimeService to allow "permanent" existing of the lease of this object.
        /// </summary>
        /// <returns>null, to allow permanent existence.</returns>
        public override object InitializeLifetimeService() {
            // A null lease keeps this remoted inventory alive for as long as the hosting domain
            // runs.
            return null; // Permanent existence!
        }

        #endregion


        #region Functions

        /// <summary>
        /// Initializes the inventory from the given XML configuration file.
        /// </summary>
        /// <param name="filePath">XML configuration file path to use.</param>
        internal void Initialize(string filePath) {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("The given configuration file path is not valid!");

            if (!File.Exists(filePath))
                throw new FileNotFoundException("The given configuration file path does not exist!", filePath);

            inventoryXmlFile = filePath;


            // Process XML descriptor file
            XmlReaderSettings settings = new XmlReaderSettings();
            // Same hardened reader settings as the filter files: no DTD processing and no external
            // resolution.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            XPathDocument doc;
            using (XmlReader reader = XmlReader.Create(filePath, settings)) {
                doc = new XPathDocument(reader);
            }
            XPathNavigator nav = doc.CreateNavigator();
            XPathNodeIterator it = nav.Select("Solvers/Solver");
            while (it.MoveNext()) {
                try {
                    // Add solver proxy to list
                    string proxyName = it.Current.GetAttribute("Name", "");
                    // Location is a file name resolved against the Workbench bin directory, not a
                    // full path.
                    string dllLocation = it.Current.GetAttribute("Location", "");  //just the name of it.

                    string proxyLocation = Path.Combine(PathHelper.WorkbenchBinDirectory, dllLocation);
                    // A missing adapter assembly is skipped silently so one absent solver does not
                    // stop the rest loading.
                    if (!File.Exists(proxyLocation)) {
                        continue;
                    }

                    
                    Assembly asm = Assembly.LoadFrom(proxyLocation);
                    // CreateInstance returns null if the type name is not found; Add then throws
                    // and the outer catch skips this solver.
                    SolverProxy proxy = (SolverProxy)asm.CreateInstance(proxyName);
                    // The proxy is added before its property files are read, so a failure in the
                    // physics parsing below still leaves the solver in the inventory.
                    Add(proxy);



                    // Gather supported property files
                    XPathNodeIterator physicsIterator = it.Current.Select("./SupportedPropertyFiles");
                    while (physicsIterator.MoveNext()) {
                        // Create the supported pair
                        string solverPhysicsName = physicsIterator.Current.GetAttribute("PhysicsType", "");
                        SolverPhysics physics = ParsePhysicsString(solverPhysicsName);
                        string analysisTypeName = physicsIterator.Current.GetAttribute("AnalysisType", "");
                        // Analysis type names are matched case-insensitively, unlike physics names
                        // which are case-sensitive.
                        SolverDomain analysis = (SolverDomain)Enum.Parse(typeof(SolverDomain), analysisTypeName, true);
                        PhysicsAnalysis pair = new PhysicsAnalysis(physics, analysis);


                        // Add all file paths
                        XPathNodeIterator fileIterator = physicsIterator.Current.Select("./File");
                        while (fileIterator.MoveNext()) {
                            // Add file path to this entry
                            try {
                                string propertyFilePath = fileIterator.Current.Value;
                                // A missing property file only loses that file; other files and
                                // pairs for this solver still load.
                                proxy.Filter.AddSupportedPropertiesFile(pair, propertyFilePath);
                            }
                            catch (FileNotFoundException) {
                                // Ignore supported file properties not found
                            }
                        }
                    }
                }
                catch (Exception) {
                    // Skip solvers that could not be loaded
                }
            }
        }

        /// <summary>
        /// Parses a pipe ("|") separated string and translates it into a solver physics enum.
        /// </summary>
        /// <param name="physicsString">Pipe ("|") separated string containing the physics strings.</param>
        /// <returns>Complete solver physics enum.</returns>
        static SolverPhysics ParsePhysicsString(string physicsString) {
            SolverPhysics result = SolverPhysics.None;


            // Empty segments are dropped, so "A||B" and a trailing pipe are accepted; an empty
            // string yields None.
            string[] split = physicsString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string segment in split) {
                string physicsName = segment.Trim();
                SolverPhysics ph = (SolverPhysics)Enum.Parse(typeof(SolverPhysics), physicsName, false);
                // Flags are OR-combined, e.g. "A | B" gives A|B; names are trimmed but must match
                // case exactly.
                result |= ph;
            }


            return result;
        }

        /// <summary>
        /// Adds the given solver proxy to the inventory.
        /// </summary>
        /// <param name="solverProxy">Solver proxy to add to inventory.</param>
        public void Add(SolverProxy solverProxy) {
            if (solverProxy == null)
                throw new ArgumentNullException("solverProxy");

            // Dictionary.Add throws on a duplicate proxy name, so two entries with the same Name
            // cannot both be registered.
            solverProxies.Add(solverProxy.Name, solverProxy);
        }

        /// <summary>
        /// Clears the inventory from any solver proxy that is loaded.
        /// </summary>
        public void Clear() {
            solverProxies.Clear();
        }

        /// <summary>
        /// Returns whether the given solver proxy was found in the inventory.
        /// </summary>
        /// <param name="solverProxy">Solver proxy to search for.</param>
        /// <returns>Whether the given solver proxy is in the inventory.</returns>
        public bool ContainsProxy(SolverProxy solverProxy) {
            if (solverProxy == null)
                throw new ArgumentNullException("solverProxy");

            return solverProxies.ContainsValue(solverProxy);
        }

        /// <summary>
        /// Returns whether a solver proxy with the given name was found in the inventory.
        /// </summary>
        /// <param name="solverProxyName">Name of solver proxy to search for.</param>
        /// <returns>Whether the given solver proxy name was found in the inventory.</returns>
        public bool ContainsProxy(string solverProxyName) {
            return solverProxies.ContainsKey(solverProxyName);
        }

        /// <summary>
        /// Returns a solver proxy with the given name from the inventory.
        /// </summary>
        /// <param name="solverProxyName">Name of the solver proxy to find.</param>
        /// <returns>Solver proxy with the given name.</returns>
        public SolverProxy GetProxy(string solverProxyName) {
            // Throws KeyNotFoundException for an unknown name; use TryGetProxy when absence is
            // expected.
            return solverProxies[solverProxyName];
        }

        /// <summary>
        /// Attempts to obtain a solver proxy with the given name from the inventory.
        /// </summary>
        /// <param name="solverProxyName">Name of the solver proxy to find.</param>
        /// <param name="solverProxy">Found solver proxy, or null.</param>
        /// <returns>Whether the proxy name was found in the inventory.</returns>
        public bool TryGetProxy(string solverProxyName, out SolverProxy solverProxy) {
            return solverProxies.TryGetValue(solverProxyName, out solverProxy);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Finds the given solver proxy name in the inventory and returns it.
        /// </summary>
        /// <param name="solverProxyName">Solver proxy name to find.</param>
        /// <returns>Associated solver proxy.</returns>
        public SolverProxy this[string solverProxyName] {
            get { return solverProxies[solverProxyName]; }
        }

        /// <summary>
        /// Returns the solvers in the inventory.
        /// </summary>
        public Dictionary<string, SolverProxy>.ValueCollection Solvers
        {
            get { return solverProxies.Values; }
        }

        /// <summary>
        /// Returns the number of solvers loaded in the inventory.
        /// </summary>
        public int Count {
            get { return solverProxies.Count; }
        }

        /// <summary>
        /// Gets the associated configuration file path.
        /// </summary>
        public string ConfigurationFile {
            get { return inventoryXmlFile; }
        }

        #endregion
    }
}
