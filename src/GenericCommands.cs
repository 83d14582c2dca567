/*
 * Loads a group of GenericCommand objects from an XML command file, and writes such files, keeping
 * only the entries that fit the running platform and a caller-supplied keyword. LoadCommandsXML
 * reads the root version attribute. Files without it, or with version 1, go to LoadCommandsXML1,
 * which reads each command's windows, unix or neutral child through ReadCommand. Version 2 files
 * are read with ReadEnvironment, ReadApplicaton and ReadArguments; each of these filters nodes
 * through CheckKeywordPlatform against the platform string from GetPlatform. GenerateCommandFile
 * writes the version 1 layout and GenerateCommandFile2 the version 2 one, while the remaining
 * static methods put RSM_PLATFORM variables into a dictionary or the process environment.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Melmedex.SolverManager.ServerLib
{
    public class GenericCommands
    {
        /// <summary>
        /// Platform tokens returned by GetPlatform and matched as substrings against platform
        /// attributes in version 2 files. The loaders map each token onto a CommandPlatform value,
        /// but the combined SSH string linia32|linx64 equals none of them, so it maps to Unknown.
        /// </summary>
        public const string WindowsPlatform32 = "win32";
        public const string WindowsPlatform64 = "winx64";
        public const string LinuxPlatform32 = "linia32";
        public const string LinuxPlatform64 = "linx64";

        List<GenericCommand> commands;
        string name;
        string nativeSettings;
        int numCores;
        CommandPlatform platform;
        Dictionary<string, string> environment;
        /// <summary>
        /// Only the version 2 loader replaces this default, and only from a root liveLog element.
        /// </summary>
        string liveLogFile = "livelog.txt";

        public GenericCommands()
	    {
            name = "unnamed command";
            // Starts at 0, unlike a single command's 1, so the loaders' running maximum is taken
            // only over cores values actually present in the file.
            numCores = 0;
            environment = new Dictionary<string, string>();
            commands = new List<GenericCommand>();
	    }

        public string Name
        {
            get { return name; }
            set{ name=value;}
        }

        public string LiveLogFile
        {
            get { return liveLogFile; }
            set { liveLogFile=value; }
        }

        public List<GenericCommand> Commands
        {
            get{return commands;}
            set{commands=value;}
        }
        public CommandPlatform Platform
        {
            get{return platform;}
            set{platform=value;}
        }
        public int Cores
        {
            get{return numCores;}
            set{numCores=value;}
        }
        public Dictionary<string, string> Environment
        {
            get{return environment;}
            set{environment=value;}
        }
        public string NativeSettings
        {
            get { return nativeSettings; }
            set { nativeSettings = value; }
        }

#region Load File

        /// <summary>
        /// Version 1 reader; the file is loaded again here. Each command element yields one
        /// GenericCommand, which is added to the list before its fields are read, and every
        /// environment entry it defines is moved into the group environment. The group core count
        /// is the largest per-command cores value. nativeSettings is kept only at group level, so
        /// the last command that has one wins.
        /// </summary>
        static GenericCommands LoadCommandsXML1(string commandFile, string keyword)
        {
            string platform = GetPlatform(keyword);

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(commandFile);
            System.Xml.XmlElement xnRoot = xmlDoc.DocumentElement;
            System.Xml.XmlNodeList cmdNodes = xnRoot.SelectNodes("command");

            GenericCommands gcs = new GenericCommands();
            // The same platform string decides both the group platform and, in the loop, the
            // platform of every command, so all commands read from one file share it.
            if (platform == LinuxPlatform32)
            {
                gcs.Platform = CommandPlatform.Linux32;
            }
            else if (platform == LinuxPlatform64)
            {
                gcs.Platform = CommandPlatform.Linux64;
            }
            else if (platform == WindowsPlatform32)
            {
                gcs.Platform = CommandPlatform.Win32;
            }
            else if (platform == WindowsPlatform64)
            {
                gcs.Platform = CommandPlatform.Win64;
            }
            else
            {
                gcs.Platform = CommandPlatform.Unknown;
            }

            List<GenericCommand> gcmds = gcs.Commands;
            foreach (System.Xml.XmlNode cmdNode in cmdNodes)
            {
                GenericCommand cmd = new GenericCommand();
                gcmds.Add(cmd);

                if (platform == LinuxPlatform32)
                {
                    cmd.Platform = CommandPlatform.Linux32;
                }
                else if (platform == LinuxPlatform64)
                {
                    cmd.Platform = CommandPlatform.Linux64;
                }
                else if (platform == WindowsPlatform32)
                {
                    cmd.Platform = CommandPlatform.Win32;
                }
                else if (platform == WindowsPlatform64)
                {
                    cmd.Platform = CommandPlatform.Win64;
                }
                else
                {
                    cmd.Platform = CommandPlatform.Unknown;
                }
                
                System.Xml.XmlAttribute xmlAttr = cmdNode.Attributes["name"];
                if (xmlAttr != null)
                {
                    cmd.Name = xmlAttr.InnerText;
                }

                //Number of cpus required for this command (if more than 1), overall commands number is computed
                System.Xml.XmlNode nNode = cmdNode.SelectSingleNode("cores");
                if (nNode != null)
                {
                    // TryParse leaves nprocs at 0 on failure, so unparsable cores text keeps the
                    // command's default of 1 and cannot raise the group maximum. For example,
                    // commands with cores 4 and 2 give the group 4.
                    int nprocs = 0;
                    if (Int32.TryParse(nNode.InnerText, out nprocs))
                    {
                        cmd.Cores = nprocs;
                    }
                    if (gcs.Cores < nprocs)
                    {
                        gcs.Cores = nprocs;
                    }
                }

                //Redirection?
                nNode = cmdNode.SelectSingleNode("redirect");
                if (nNode != null)
                {
                    cmd.RedirectFile = nNode.InnerText;

                    bool appendFile = false;
                    // The append attribute is optional: if it is missing or not a valid bool,
                    // AppendRedirectFile stays false.
                    if ((nNode.Attributes["append"] != null) && bool.TryParse(nNode.Attributes["append"].InnerText, out appendFile))
                    {
                        cmd.AppendRedirectFile = appendFile;
                    }
                }

                //Native settings?
                nNode = cmdNode.SelectSingleNode("nativeSettings");
                if (nNode != null)
                {
                    // Stored on the group only, not on the command, so a later command's value
                    // overwrites an earlier one.
                    gcs.NativeSettings = nNode.InnerText;
                }
                
                // A neutral child applies on every OS and is used instead of the windows or unix
                // children. Once its entries have been moved to the group, the loop goes straight
                // to the next command.
                nNode = cmdNode.SelectSingleNode("neutral");
                if (nNode != null)
                {
                    ReadCommand(cmd, nNode);
                    //Make sure environment of commands with neutral nodes are properly set
                    foreach (KeyValuePair<string, string> kvp in cmd.Environment)
                    {
                        // Dictionary.Add throws ArgumentException when the name is already in the
                        // group environment, so two commands defining the same variable make the
                        // load fail.
                        gcs.Environment.Add(kvp.Key, kvp.Value);
                    }
                    cmd.Environment.Clear();
                    continue;
                }  

                //Search for the unix or windows part of xml
                bool isSSH = !string.IsNullOrEmpty(keyword) && (keyword.Contains("SSH") || keyword.Contains("RSH"));

                // Unix children are chosen when running on Unix or when the keyword contains SSH
                // or RSH (case-sensitive); otherwise windows children are used. For example,
                // keyword "LSF" on Windows reads the windows child.
                string osName = "windows";
                if (System.Environment.OSVersion.Platform == PlatformID.Unix || isSSH)
                {
                    osName = "unix";
                }

                nNode = cmdNode.SelectSingleNode(osName);
                if (nNode == null)
                {
                    throw new InvalidOperationException("No command found for Windows");
                }

                ReadCommand(cmd, nNode);
    
                //Make sure environment of commands are properly set
                foreach (KeyValuePair<string, string> kvp in cmd.Environment)
                {
                    gcs.Environment.Add(kvp.Key, kvp.Value);
                }
                // Clearing after the copy leaves the variables only on the group, so for version 1
                // files callers read them from GenericCommands.Environment.
                cmd.Environment.Clear();
            }

            return gcs;
        }

        /// <summary>
        /// Load a generic command xml file
        /// </summary>
        /// <param name="keyword">This keyword is usually used with the xml version 2 files</param>
        /// <param name="commandFile">The xml files</param>
        /// <returns>Returns the generic command that is loaded corresponding to the keyword and platform</returns>
        internal static GenericCommands LoadCommandsXML(string commandFile, string keyword)
        {
            // GetPlatform runs before the file is opened, so an undeterminable platform throws
            // before any file access.
            string platform = GetPlatform(keyword);

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            xmlDoc.Load(commandFile);
            System.Xml.XmlElement xnRoot = xmlDoc.DocumentElement;
            System.Xml.XmlAttribute xversion = xnRoot.Attributes["version"];
            // The version is compared as text. A missing attribute or exactly "1" selects the
            // version 1 reader; any other value, such as "2" or "1.0", takes the version 2 path
            // below.
            if (xversion == null || xversion.InnerText.Equals("1"))
            {
                return LoadCommandsXML1(commandFile, keyword);
            }

            GenericCommands gcs = new GenericCommands();
            //These characteristics are associated with a node called 'group'
            if (platform == LinuxPlatform32)
            {
                gcs.platform = CommandPlatform.Linux32;
            }
            else if (platform == LinuxPlatform64)
            {
                gcs.platform = CommandPlatform.Linux64;
            }
            else if (platform == WindowsPlatform32)
            {
                gcs.platform = CommandPlatform.Win32;
            }
            else if (platform == WindowsPlatform64)
            {
                gcs.platform = CommandPlatform.Win64;
            }
            else
            {
                gcs.platform = CommandPlatform.Unknown;
            }

            System.Xml.XmlAttribute xmlAttr = xnRoot.Attributes["name"];
            if (xmlAttr != null)
            {
                gcs.name = xmlAttr.InnerText;
            }

            //Number of cpus required for this command (if more than 1), overall commands number is computed
            System.Xml.XmlNode nNode = xnRoot.SelectSingleNode("cores");
            int nprocs;
            // The root cores value seeds the group count, and commands can only raise it.
            // Unparsable text leaves the default of 0.
            if (nNode != null && Int32.TryParse(nNode.InnerText, out nprocs))
            {
                gcs.numCores = nprocs;
            }

            //Native settings?
            nNode = xnRoot.SelectSingleNode("nativeSettings");
            if (nNode != null)
            {
                gcs.nativeSettings = nNode.InnerText;
            }

            //Live log?
            nNode = xnRoot.SelectSingleNode("liveLog");
            if (nNode != null)
            {
                gcs.liveLogFile = nNode.InnerText;
            }

            //read environment
            ReadEnvironment(gcs.environment, xnRoot, keyword, platform);

            List<GenericCommand> gcmds = gcs.Commands;
            System.Xml.XmlNodeList cmdNodes = xnRoot.SelectNodes("command");
            foreach (System.Xml.XmlNode cmdNode in cmdNodes)
            {
                GenericCommand cmd = new GenericCommand();

                xmlAttr = cmdNode.Attributes["name"];
                if (xmlAttr != null)
                {
                    cmd.Name = xmlAttr.InnerText;
                }
                
                //Number of cpus required for this command (if more than 1), overall commands number is computed
                nNode = cmdNode.SelectSingleNode("cores");
                if (nNode != null) 
                {
                    if (Int32.TryParse(nNode.InnerText, out nprocs))
                    {
                        cmd.Cores = nprocs;
                    }
                    // The comparison uses cmd.Cores rather than nprocs, so a cores element that
                    // fails to parse still counts as the default 1. For example, root cores 2 and
                    // a command with cores 8 give the group 8.
                    if (gcs.numCores < cmd.Cores)
                    {
                        gcs.numCores = cmd.Cores;
                    }
                }

                //Redirection?
                nNode = cmdNode.SelectSingleNode("redirect");
                if (nNode != null)
                {
                    cmd.RedirectFile = nNode.InnerText;

                    bool appendFile = false;
                    if ((nNode.Attributes["append"] != null) && bool.TryParse(nNode.Attributes["append"].InnerText, out appendFile))
                    {
                        cmd.AppendRedirectFile = appendFile;
                    }
                }

                //Native settings?
                nNode = cmdNode.SelectSingleNode("nativeSettings");
                if (nNode != null)
                {
                    cmd.NativeSettings = nNode.InnerText;
                    // The first command's nativeSettings fills the group value only when the root
                    // gave none; the values of later commands stay on their own command.
                    if (string.IsNullOrEmpty(gcs.nativeSettings))
                    {
                        gcs.nativeSettings = cmd.NativeSettings;
                    }
                    
                }

                //read environment
                ReadEnvironment(cmd.Environment, cmdNode, keyword, platform);
                //build the environment of the command dictionary as a clone of overall command list
                if (gcs.environment.Count == 0)
                {
                    // The copy runs only while the group dictionary is still empty. With no
                    // applicable root entries, the first command that has any entries supplies the
                    // group environment and later commands leave it unchanged. Unlike version 1,
                    // the command also keeps its own entries.
                    foreach (KeyValuePair<string, string> kvp in cmd.Environment)
                    {
                        gcs.environment.Add(kvp.Key, kvp.Value);
                    }
                }

                //read application
                ReadApplicaton(cmd, cmdNode, keyword, platform);

                //read arguments
                cmd.Arguments = ReadArguments(cmdNode, keyword, platform, cmd.Environment);



                if (platform == LinuxPlatform32)
                {
                    cmd.Platform = CommandPlatform.Linux32;
                }
                else if (platform == LinuxPlatform64)
                {
                    cmd.Platform = CommandPlatform.Linux64;
                }
                else if (platform == WindowsPlatform32)
                {
                    cmd.Platform = CommandPlatform.Win32;
                }
                else if (platform == WindowsPlatform64)
                {
                    cmd.Platform = CommandPlatform.Win64;
                }
                else
                {
                    cmd.Platform = CommandPlatform.Unknown;
                }

                // A command left without an application, for instance because no app node fits the
                // keyword and platform, is dropped only after being fully read. By then its core
                // count may already have raised the group maximum and its environment may have
                // seeded the group's.
                if (string.IsNullOrEmpty(cmd.Application))
                {
                    continue;
                }
                
                gcmds.Add(cmd);
                
            }

            return gcs;
        }

        /// <summary>
        /// Joins the text of every arg that passes ReadArgument, each followed by a space; for
        /// example, args "-i" and "in.dat" give "-i in.dat ". When no arg passes, the result is
        /// null, which the Arguments getter turns into a single space.
        /// </summary>
        static string ReadArguments(System.Xml.XmlNode cmdNode, string keyword, string platform, Dictionary<string,string> environment)
        {
            string args = null;
            System.Xml.XmlNodeList argNodes = cmdNode.SelectNodes("arguments/arg");
            foreach (System.Xml.XmlNode argNode in argNodes)
            {
                string arg = ReadArgument(argNode, keyword, platform, environment);
                if (!string.IsNullOrEmpty(arg))
                {
                    args += arg + " ";
                }
            }

            return args;
        }
        /// <summary>
        /// Returns null when the node's keyword or platform restrictions fail. An arg without a
        /// value child is plain text and is returned whole. With a value child, every env child
        /// that has a name attribute must match its variable ignoring case, or the arg is dropped;
        /// when all match, the value text is returned.
        /// </summary>
        static string ReadArgument(System.Xml.XmlNode node, string keyword, string platform, Dictionary<string, string> environment)
        {
            
            if (!CheckKeywordPlatform(node, keyword, platform))
            {
                return null;
            }
            
            System.Xml.XmlNode valNode = node.SelectSingleNode("value");
            if (valNode == null)
            {
                return node.InnerText;
            }
           
            System.Xml.XmlNodeList envNodes = node.SelectNodes("env");
            foreach (System.Xml.XmlNode envNode in envNodes)
            {
                if (envNode.Attributes["name"] == null)
                {
                    continue;
                }
                // The process environment is checked first, and the command's own dictionary only
                // when the process has no non-empty value, so a process variable takes precedence.
                // For example, env name=SOLVER with text fast matches when SOLVER is "FAST" in
                // either place.
                string nvalue = System.Environment.GetEnvironmentVariable(envNode.Attributes["name"].InnerText);
                if (string.IsNullOrEmpty(nvalue))
                {
                    environment.TryGetValue(envNode.Attributes["name"].InnerText, out nvalue); //val was not already an env var, then look in custom env                   
                }
                if (string.IsNullOrEmpty(nvalue) || !nvalue.Equals(envNode.InnerText, StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            return valNode.InnerText;
        }
        /// <summary>
        /// Every app node that passes CheckKeywordPlatform overwrites Application, so the last
        /// fitting node in document order wins. A host attribute sets ScriptHost, and a later
        /// fitting node without one keeps the earlier host. With no fitting node, Application stays
        /// null and the caller drops the command.
        /// </summary>
        static void ReadApplicaton(GenericCommand command, System.Xml.XmlNode cmdNode, string keyword, string platform)
        {
            System.Xml.XmlNodeList appNodes = cmdNode.SelectNodes("application/app");
            foreach (System.Xml.XmlNode appNode in appNodes)
            {
                //check restrictions
                if (!CheckKeywordPlatform(appNode, keyword, platform))
                {
                    continue;
                }

                //Set host scripter
                System.Xml.XmlAttribute xhost = appNode.Attributes["host"];
                if (xhost != null)
                {
                    command.ScriptHost = xhost.InnerText;
                }
                command.Application = appNode.InnerText;
            }
        }
        /// <summary>
        /// Adds or overwrites entries from environment/env children that pass CheckKeywordPlatform
        /// and have a non-empty name. A later entry with the same name replaces an earlier one
        /// instead of throwing, and empty element text stores an empty value.
        /// </summary>
        static void ReadEnvironment(Dictionary<string,string> environment, System.Xml.XmlNode cmdNode, string keyword, string platform)
        {
            System.Xml.XmlNodeList envNodes = cmdNode.SelectNodes("environment/env");
            foreach (System.Xml.XmlNode envNode in envNodes)
            {
                //check restrictions
                if (!CheckKeywordPlatform(envNode, keyword, platform))
                {
                    continue;
                }

                if (envNode.Attributes["name"] == null)
                {
                    continue;
                }

                string name = envNode.Attributes["name"].InnerText;
                if (string.IsNullOrEmpty(name))
                {
                    continue;
                }

                if (environment.ContainsKey(name))
                {
                    environment[name] = envNode.InnerText;
                }
                else
                {
                    environment.Add(name, envNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Decides whether a node applies to the current keyword and platform string. A non-empty
        /// keyword attribute requires a caller keyword equal, ignoring case, to one of its
        /// |-separated items; a present but empty one passes only when the caller gave no keyword;
        /// a missing one always passes. Examples: keyword "ssh" with attribute "LSF|SSH" passes,
        /// while keyword null with attribute "SSH" fails.
        /// </summary>
        static bool CheckKeywordPlatform(System.Xml.XmlNode node, string keyword, string platform)
        {
            //Read keyword resctrictions
            string attkeyword = null;
            if (node.Attributes["keyword"] != null)
            {
                attkeyword = node.Attributes["keyword"].InnerText;
            }
            
            if (string.IsNullOrEmpty(keyword) && !string.IsNullOrEmpty(attkeyword))
            {
                return false;
            }
            if (!string.IsNullOrEmpty(keyword) && attkeyword != null && attkeyword.Length == 0)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(attkeyword))
            {
                string[] keywords = attkeyword.Split(new char[] { '|' });
                bool ok = false;
                foreach (string item in keywords)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        continue;
                    }
                    if (item.Equals(keyword, StringComparison.OrdinalIgnoreCase))
                    {
                        ok = true;
                    }
                }
                if (!ok)
                {
                    return false;
                }
            }


            //Read platform restrictions
            string attplatform = null;
            if (node.Attributes["platform"] != null)
            {
                attplatform = node.Attributes["platform"].InnerText;
            }
            // The platform check comes second: a missing or empty platform attribute accepts the
            // node.
            if (string.IsNullOrEmpty(attplatform))
            {
                return true;
            }
            
            string[] platforms = attplatform.Split(new char[] { '|' });
            foreach (string item in platforms)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                // This is an ordinal, case-sensitive substring test against the whole platform
                // string. The SSH value linia32|linx64 contains linx64, so a node marked linx64
                // passes, while LINX64 would not. Empty items from doubled separators are skipped.
                if (platform.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds the platform token from the runtime OS and pointer size: 4-byte pointers give the
        /// 32-bit token and 8-byte pointers the 64-bit one, with any non-Unix OS counted as
        /// Windows. A keyword containing SSH or RSH (case-sensitive) replaces the token with both
        /// Linux tokens joined by |, which CheckKeywordPlatform matches by substring. Any other
        /// pointer size leaves the token null, and the method throws.
        /// </summary>
        public static string GetPlatform(string keyword)
        {
            string platform = null;
            if (System.Environment.OSVersion.Platform != PlatformID.Unix)
            {
				if (System.IntPtr.Size == 4)
                {
                    platform = WindowsPlatform32;
                }
                else if (System.IntPtr.Size == 8)
                {
                    platform = WindowsPlatform64;
                }
            }
            else
            {
                if (System.IntPtr.Size == 4)
                {
                    platform = LinuxPlatform32;
                }
                else if (System.IntPtr.Size == 8)
                {
                    platform = LinuxPlatform64;
                }
            }

            bool isSSH = !string.IsNullOrEmpty(keyword) && (keyword.Contains("SSH") || keyword.Contains("RSH"));
            if (isSSH)
            {
                //Because we're using head node to submit
                platform = LinuxPlatform32 + "|" + LinuxPlatform64;
            }

            if (string.IsNullOrEmpty(platform))
            {
                throw new Exception("Platform could not be determined");
            }
            return platform;
        }
    
        /// <summary>
        /// Fills a version 1 command from its windows, unix or neutral node, reading the app text,
        /// the args and the env children.
        /// </summary>
        static void ReadCommand(GenericCommand command, System.Xml.XmlNode xmlNode)
        {
            System.Xml.XmlNode appNode = xmlNode.SelectSingleNode("app");
            if (appNode != null)
            {
                command.Application = appNode.InnerText;
            }

            //The command arguments
            System.Xml.XmlNode argsNode = xmlNode.SelectSingleNode("args");
            if (argsNode != null)
            {
                System.Xml.XmlNodeList argNodes = argsNode.SelectNodes("arg");
                // An args element with no arg children is taken as one whole string; with arg
                // children, each one is appended followed by a space.
                if (argNodes.Count == 0)
                {
                    command.Arguments = argsNode.InnerText;
                }
                foreach (System.Xml.XmlNode argNode in argNodes)
                {
                    // The += goes through the Arguments getter, which returns a space for a
                    // still-empty value, so args "a" and "b" build " a b ".
                    command.Arguments += argNode.InnerText + " ";
                }
            }

            //The command environment
            System.Xml.XmlNodeList nEnvs = xmlNode.SelectNodes("env");
            foreach (System.Xml.XmlNode nEnv in nEnvs)
            {
                if (nEnv.Attributes["name"] != null)
                {
                    // Add throws ArgumentException when an env name repeats within one node.
                    command.Environment.Add(nEnv.Attributes["name"].InnerText,nEnv.InnerText);
                }
            }

        }
#endregion

#region Generate File

        /// <summary>
        /// Writes a version 1 file, creating or overwriting commandFile. The root has no version
        /// attribute and holds one named command with a windows and a unix child, the same
        /// environment is written into both, and cores appears only when numProcs is above 0.
        /// LoadCommandsXML reads such a file back through the version 1 reader.
        /// </summary>
        public static void GenerateCommandFile(string commandFile, string commandName,
                                               string appWindows, string argsWindows,
                                               string appUnix, string argsUnix,
                                               Dictionary<string, string> environment,
                                               int numProcs)
        {
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(commandFile, Encoding.UTF8);
            xmlWriter.Formatting = System.Xml.Formatting.Indented;
            xmlWriter.Indentation = 1;
            xmlWriter.IndentChar = '\t';

            // Write the XML declaration.
            xmlWriter.WriteStartDocument();

            // <jobCommands>
            xmlWriter.WriteStartElement("jobCommands");

            // <command>
            xmlWriter.WriteStartElement("command");
            xmlWriter.WriteAttributeString("name", commandName);

            // <windows>
            xmlWriter.WriteStartElement("windows");
            xmlWriter.WriteElementString("app", appWindows);
            xmlWriter.WriteElementString("args", argsWindows);
            if (environment != null)
            {
                foreach (KeyValuePair<string, string> kvp in environment)
                {
                    xmlWriter.WriteStartElement("env");
                    xmlWriter.WriteAttributeString("name", kvp.Key);
                    xmlWriter.WriteValue(kvp.Value);
                    xmlWriter.WriteEndElement();
                }
            }
            // </windows>
            xmlWriter.WriteEndElement(); 

            // <unix>
            xmlWriter.WriteStartElement("unix");
            xmlWriter.WriteElementString("app", appUnix);
            xmlWriter.WriteElementString("args", argsUnix);
            if (environment != null)
            {
                foreach (KeyValuePair<string, string> kvp in environment)
                {
                    xmlWriter.WriteStartElement("env");
                    xmlWriter.WriteAttributeString("name", kvp.Key);
                    xmlWriter.WriteValue(kvp.Value);
                    xmlWriter.WriteEndElement();
                }
            }
            // </unix>
            xmlWriter.WriteEndElement(); 

            // <cores>
            if (numProcs > 0)
            {
                xmlWriter.WriteElementString("cores", numProcs.ToString());
            }

            // </command>
            xmlWriter.WriteEndElement(); 

            // </commands>
            xmlWriter.WriteEndElement(); 

            // Write the XML to file and close the writer.
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }


        /// <summary>
        /// Generate the xml file version 2 format (actually the file the RSM server can read)
        /// </summary>
        /// <param name="commandFile"></param>
        /// <param name="groupName"></param>
        /// <param name="commandName"></param>
        /// <param name="platform2App"></param>
        /// <param name="platform2Args"></param>
        /// <param name="environment"></param>
        /// <param name="numProcs"></param>
        /// <param name="nativeSettings"></param>
        public static void GenerateCommandFile2(string commandFile, string groupName, string commandName,
                                               Dictionary<string, string> platform2App,
                                               Dictionary<string, string> platform2Args,
                                               Dictionary<string, string> environment,
                                               int numProcs, string nativeSettings)
        {
            // Writes a version 2 file with one command. The group name goes on the root, with
            // cores (only when above 0) and nativeSettings (only when non-empty) beneath it.
            // Dictionary keys become platform attributes on each app and arg, so a reader keeps
            // only the entries whose key fits its platform string, while env entries carry no
            // restrictions.
            System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(commandFile, Encoding.UTF8);
            xmlWriter.Formatting = System.Xml.Formatting.Indented;
            xmlWriter.Indentation = 1;
            xmlWriter.IndentChar = '\t';

            // Write the XML declaration.
            xmlWriter.WriteStartDocument();

            // <jobCommands>
            xmlWriter.WriteStartElement("jobCommands");
            xmlWriter.WriteAttributeString("version", "2");
            xmlWriter.WriteAttributeString("name", groupName);
            
            // <cores>
            if (numProcs > 0)
            {
                xmlWriter.WriteElementString("cores", numProcs.ToString());
            }

            // <nativeSettings>
            if (!string.IsNullOrEmpty(nativeSettings))
            {
                xmlWriter.WriteElementString("nativeSettings", nativeSettings);
            }
            
            // <command>
            xmlWriter.WriteStartElement("command");
            xmlWriter.WriteAttributeString("name", commandName);

            // <application>
            xmlWriter.WriteStartElement("application");
            foreach (KeyValuePair<string, string> item in platform2App)
            {
                // <app>
                xmlWriter.WriteStartElement("app");
                // Keys are written as given and matched by substring on reading. If several keys
                // fit one platform, all of their args join the argument string and the last
                // fitting app becomes the application.
                xmlWriter.WriteAttributeString("platform", item.Key);
                xmlWriter.WriteString(item.Value);
                // </app>
                xmlWriter.WriteEndElement();
            }
            // </applications>
            xmlWriter.WriteEndElement();

            // <arguments>
            xmlWriter.WriteStartElement("arguments");

            foreach (KeyValuePair<string, string> item in platform2Args)
            {
                // <arg>
                xmlWriter.WriteStartElement("arg");
                xmlWriter.WriteAttributeString("platform", item.Key);
                xmlWriter.WriteString(item.Value);
                // </arg>
                xmlWriter.WriteEndElement();
            }
            // </arguments>
            xmlWriter.WriteEndElement();

            // <environment>
            xmlWriter.WriteStartElement("environment");

            // <env>
            if (environment != null)
            {
                foreach (KeyValuePair<string, string> kvp in environment)
                {
                    xmlWriter.WriteStartElement("env");
                    xmlWriter.WriteAttributeString("name", kvp.Key);
                    xmlWriter.WriteValue(kvp.Value);
                    xmlWriter.WriteEndElement();
                }
            }
            // </env>
            
            // </environment>
            xmlWriter.WriteEndElement();

            // </command>
            xmlWriter.WriteEndElement();

            // </commands>
            xmlWriter.WriteEndElement(); 

            // Write the XML to file and close the writer.
            xmlWriter.WriteEndDocument();
            xmlWriter.Close();
        }

#endregion

#region Environment Setup

        /// <summary>
        /// Adds three RSM_PLATFORM entries that name the platform in different spellings. Add
        /// throws if any of the three names is already in the dictionary, and Unknown or any other
        /// platform value throws.
        /// </summary>
        internal static void SetPlatformCommand(CommandPlatform platform, Dictionary<string, string> environment)
        {
            if (platform == CommandPlatform.Linux32 || platform == CommandPlatform.Linux64)
            {
                environment.Add("RSM_PLATFORM1", platform == CommandPlatform.Linux64 ? "Linux64" : "Linux32");
                environment.Add("RSM_PLATFORM2", platform == CommandPlatform.Linux64 ? GenericCommands.LinuxPlatform64 : GenericCommands.LinuxPlatform32);
                environment.Add("RSM_PLATFORM3", platform == CommandPlatform.Linux64 ? "linux64" : "linux32");
            }
            else if (platform == CommandPlatform.Win32 || platform == CommandPlatform.Win64)
            {
                environment.Add("RSM_PLATFORM1", platform == CommandPlatform.Win64 ? "Win64" : "Win32");
                // On 32-bit Windows, RSM_PLATFORM2 is "intel" rather than the win32 token, while
                // RSM_PLATFORM3 carries win32.
                environment.Add("RSM_PLATFORM2", platform == CommandPlatform.Win64 ? GenericCommands.WindowsPlatform64 : "intel");
                environment.Add("RSM_PLATFORM3", platform == CommandPlatform.Win64 ? GenericCommands.WindowsPlatform64 : GenericCommands.WindowsPlatform32);
            }
            else
            {
                throw new Exception("UNKNOWN PLATFORM");
            }
        }
        /// <summary>
        /// Sets each entry in the current process's environment only, overwriting any existing
        /// value with the same name.
        /// </summary>
        internal static void SetEnvironmentVariables(Dictionary<string, string> environment)
        {
            foreach (KeyValuePair<string, string> env in environment)
            {
                System.Environment.SetEnvironmentVariable(env.Key, env.Value, EnvironmentVariableTarget.Process);
            }
        }
        /// <summary>
        /// Uses the same three names and values as SetPlatformCommand, but writes them straight
        /// into the process environment, where they replace existing values instead of throwing.
        /// </summary>
        internal static void SetPlatformEnvironment(CommandPlatform platform)
        {
            if (platform == CommandPlatform.Linux32 || platform == CommandPlatform.Linux64)
            {
                System.Environment.SetEnvironmentVariable("RSM_PLATFORM1", 
                    platform == CommandPlatform.Linux64 ? "Linux64" : "Linux32",
                    EnvironmentVariableTarget.Process);
                    
                    System.Environment.SetEnvironmentVariable("RSM_PLATFORM2", 
                    platform == CommandPlatform.Linux64 ? GenericCommands.LinuxPlatform64 : GenericCommands.LinuxPlatform32,
                    EnvironmentVariableTarget.Process);
                   
                   System.Environment.SetEnvironmentVariable("RSM_PLATFORM3",
                    platform == CommandPlatform.Linux64 ? "linux64" : "linux32",
                    EnvironmentVariableTarget.Process);
            }
            else if (platform == CommandPlatform.Win32 || platform == CommandPlatform.Win64)
            {
                System.Environment.SetEnvironmentVariable("RSM_PLATFORM1", 
                    platform == CommandPlatform.Win64 ? "Win64" : "Win32",
                    EnvironmentVariableTarget.Process);
                
                    System.Environment.SetEnvironmentVariable("RSM_PLATFORM2", 
                    platform == CommandPlatform.Win64 ? GenericCommands.WindowsPlatform64 : "intel",
                    EnvironmentVariableTarget.Process);
                    
                    System.Environment.SetEnvironmentVariable("RSM_PLATFORM3",
                    platform == CommandPlatform.Win64 ? GenericCommands.WindowsPlatform64 : GenericCommands.WindowsPlatform32,
                    EnvironmentVariableTarget.Process);
            }
            else
            {
                throw new Exception("UNKNOWN PLATFORM");
            }
        }

#endregion
    }
}
