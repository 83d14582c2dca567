/*
 * Holds one launchable command: the executable, its argument string, an optional host script,
 * output redirection, core count, platform and per-command environment variables. The
 * GenericCommands loaders create one for each command element in an XML command file and fill it
 * through the setters. Apart from the defaults set in the constructor and the Arguments getter,
 * each property stores and returns its field unchanged.
 */
using System;
using System.Collections.Generic;

namespace Melmedex.SolverManager.ServerLib
{
    public class GenericCommand
    {
        string name;
        string app;
        string args;
        string nativeSettings;
        string redirectFile;
        string scriptHost; //When using the version 2, the command execution can be wrap by the script
        bool appendFile;
        CommandPlatform platform;
        /// <summary>
        /// Starts at 1. The version 2 loader compares this value with the group core count even
        /// when a cores element fails to parse, so there an unparsable count counts as 1.
        /// </summary>
        int numCores;
        Dictionary<string, string> environment;
        
        public GenericCommand()
        {
            name = "unnamed command";
            numCores = 1;
            environment = new Dictionary<string, string>();
        }

        public string Name
        {
            get{return name;}
            set{name=value;}
        }

        public CommandPlatform Platform
        {
            get { return platform; }
            set { platform = value; }
        }

        public string Application
        {
            get{return app;}
            set{app=value;}
        }

        /// <summary>
        /// Loaders append to this with +=, which reads through the getter. On a command with no
        /// arguments yet, the first append therefore starts from a single space.
        /// </summary>
        public string Arguments
        {
            get
            {
                //Can't return NULL or empty string or launch process will fail!
                if (!string.IsNullOrEmpty(args))
                {
                    return args;
                }
                return " ";
            }
            set{args=value;}
        }

        /// <summary>
        /// Host script to execute the application
        /// i.e. $RSM_PY_EXE $APP_PATH/run.py --rsm
        /// </summary>
        public string ScriptHost
        {
            get {return this.scriptHost;}
            set { this.scriptHost = value; }
        }

        //How many cores are loaded by command
        public int Cores
        {
            get{return numCores;}
            set{numCores=value;}
        }
        /// <summary>
        /// Filled per command by the loaders. The version 1 loader moves every entry into the group
        /// environment and then empties this dictionary.
        /// </summary>
        public Dictionary<string, string> Environment
        {
            get{return environment;}
            set{environment=value;}
        }
        public string RedirectFile
        {
            get { return redirectFile; }
            set { redirectFile = value; }
        }
        public bool AppendRedirectFile
        {
            get { return appendFile; }
            set { appendFile = value; }
        }

        public string NativeSettings
        {
            get { return nativeSettings; }
            set { nativeSettings = value; }
        }
    }
}
