/*
 * Hands out the solver manager in one of two ways: as a lazily created in-process singleton, or as
 * a .NET remoting proxy to a separate local process. For the external path, it first checks
 * whether the process is running. If not, it writes -1 to a port file in the temp directory,
 * launches the executable, and polls the file until a real port appears. It then builds a
 * localhost TCP URL from that port and retries fetching the proxy, registering a client TCP
 * channel once per process so callbacks can reach this side. Every failure on the external path
 * ends in null rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Collections;
using Melviren.Common.Utilities;
using System.Threading;
using System.IO;
using System.Diagnostics;
using System.Globalization;

namespace Melmedex.SolverManager.ServerLib.ClientApi
{
    /// <summary>
    /// Provides access to the solver manager, either in-process or through a remote process.
    /// </summary>
    public static class SolverManagerClient
    {
        /// <summary>
        /// The port file lives in the temp directory under this fixed name and is shared by this
        /// client and the launched process; the text -1 in it means no port is published yet.
        /// </summary>
        private const string PortSpecifierFileName = "Melmedex.SolverManager.140.Port.config";



        /// <summary>
        /// Backing field for Instance; null until the first access creates the object.
        /// </summary>
        private static SolverManager instance;
        /// <summary>
        /// Set only after RegisterChannel succeeds, so a failed registration is tried again on the
        /// next remote lookup.
        /// </summary>
        private static bool isChannelRegistered = false;



        static SolverManagerClient()
        {
            // Ensures resolve helpers are created.
            ResolveHelper.Initialize();
        }



        /// <summary>
        /// Returns the proxy remote object. This is the preferred method for connecting to the SolverManager when running inside
        /// the current AIM process context.
        /// </summary>
        /// <returns></returns>
        public static ISolverManager Connect()
        {
            // Never starts a process and never returns null; every call returns the same
            // in-process object from Instance.
            return SolverManagerClient.Instance;
        }

        /// <summary>
        /// Returns the remote proxy object. When this method is used, the connection to the SolverManager will be established
        /// from an process. 
        /// </summary>   
        /// <returns>Returns null if the connection could not be made.</returns>
        public static ISolverManager ConnectExternal()
        {
            // -1 is the shared "no port known" value, the same one GetSolverManagerPort returns
            // for a missing or unparsable file.
            int port = -1;
            string portSpecifierPath = GetPortSpecifierPath();

            // If the solver manager is not running, start it.
            if (!SolverManagerClient.IsProcessRunning())
            {
                // Clear the port specifier. This will inform the solver manager process to look for an available port and start
                // remoting there.
                try
                {
                    // Overwriting the file with -1 before the launch means any other value read
                    // later was written after this point, not left over in the file.
                    File.WriteAllText(portSpecifierPath, "-1");
                }
                catch (Exception)
                {
                    // A failed write aborts at once, since the polling below could not tell a
                    // fresh port from an old one.
                    Console.WriteLine("Could not write out the solver manager port file.");
                    return null;
                }

                string exePath = Path.Combine(PathHelper.WorkbenchBinDirectory, "Melmedex.SolverManager.140.exe");
                // On Unix the executable is started through a workbench script helper; on other
                // platforms it is started directly.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    ProcessHelper.StartUsingWorkbenchScript(exePath);
                }
                else
                {
                    ProcessHelper.Start(exePath);
                }


                // Wait for the port to become ready.
                for (int i = 0; i < 20; i++)
                {
                    // At most 20 polls with 250 ms sleeps, about 5 seconds, stopping at the first
                    // value other than -1.
                    port = GetSolverManagerPort();
                    if (port != -1)
                    {
                        break;
                    }

                    Thread.Sleep(250);
                }
            }

            // Get the port again. 
            port = GetSolverManagerPort();
            // The port is read again after the launch block, so when the process was already
            // running the published port comes from the file; if the wait above timed out this is
            // still -1 and null is returned.
            if (port == -1)
            {
                return null;
            }

            // Get a remote instance of the sovler manager.
            ISolverManager manager = null;
            string url = string.Format("tcp://localhost:{0}/SolverMgr.rem", port);

            // Try connecting to the remoting channel a few times.
            for (int i = 0; i < 5; i++)
            {
                // Up to 5 attempts one second apart, covering the time between the port appearing
                // in the file and the remote object answering.
                manager = GetRemoteObject<ISolverManager>(url);
                if (manager != null)
                {
                    break;
                }
                // Still couldn't retrieve the object, wait and retry.
                Thread.Sleep(1000);
            }

            // Only reached with null after all five attempts failed.
            if (manager == null)
            {
                return null;
            }

            return manager;
        }

        /// <summary>
        /// Retrieves a remote object.
        /// Note: This method only succeeds when the server is running.
        /// </summary>
        /// <typeparam name="T">Interface object being created.</typeparam>
        /// <param name="objectUrl">Remote object identifier.</param>
        /// <returns></returns>
        private static T GetRemoteObject<T>(string objectUrl) where T : class
        {
            // Request the remote object.
            RegisterRemotingChannels();

            // Registers the client channel first, since callbacks from the server need a channel
            // on this side.
            Type objectType = typeof(T);
            // Activator.GetObject only builds a proxy and does not contact the server, so a
            // non-null result alone does not show the server is reachable.
            T result = Activator.GetObject(objectType, objectUrl) as T;

            // Determine if the object was retreieved.
            try
            {
                // ToString forces a real round trip through the proxy; any remoting failure lands
                // in the catch and becomes null.
                result.ToString();
            }
            catch (Exception)
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// Registers .NET remoting channels required to construct the object.
        /// </summary>
        private static void RegisterRemotingChannels()
        {
            // The flag stops a second registration of the channel within this process.
            if (isChannelRegistered)
            {
                return;
            }

            // Provide the settings required to handle and dispatch callback messages to the client side.
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            // The Low filter level restricts which types the server-side formatter deserializes
            // for callbacks arriving at this client.
            provider.TypeFilterLevel = System.Runtime.Serialization.Formatters.TypeFilterLevel.Low;

            BinaryClientFormatterSinkProvider clientSideProvider = new BinaryClientFormatterSinkProvider();

            IDictionary dict = new Hashtable();
            // Port 0 lets the system choose any free port for the listening side of this channel.
            dict["port"] = 0; // Set a default port number to zero.
            dict["bindTo"] = "127.0.0.1"; // Callbacks only come from the local solver manager process.

            // Create and register the channel.
            TcpChannel channel = new TcpChannel(dict, clientSideProvider, provider);
            try
            {
                // If registration throws, the exception is swallowed and the flag stays false, so
                // a later call tries again.
                ChannelServices.RegisterChannel(channel, false);
                isChannelRegistered = true;
            }
            catch (Exception)
            {
                // Exception caused by channel already registered.
            }
        }


        /// <summary>
        /// This method should never be used publically. 
        /// </summary>
        /// <returns></returns>
        public static bool IsProcessRunning()
        {
            // A platform or runtime not matched below leaves the result false.
            bool result = false;
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // On Unix the check is done by process name through ProcessHelper.
                result = ProcessHelper.IsMonoProcessRunning("Melmedex.SolverManager.140");
            }
            else if (RuntimeHelper.CurrentRuntime == RuntimeType.Aisol)
            {
                // Running in aisol mode.
                // Attempt to find the process by name.
                Process[] processes = Process.GetProcessesByName("Melmedex.SolverManager.140");

                // Any matching processes?
                if (processes.Length > 0)
                {
                    // Any process with this name counts, however many there are.
                    result = true;
                }
            }
            else if (RuntimeHelper.CurrentRuntime == RuntimeType.ACT)
            {
                try
                {
                    // If the process already opend the mutex, this will not fail.
                    Mutex existingMutex = Mutex.OpenExisting("Melmedex.SolverManager.140", System.Security.AccessControl.MutexRights.FullControl);
                    // The handle is closed at once; the mutex serves only as a marker that the
                    // process is up.
                    existingMutex.Close();
                    result = true;
                }
                catch (Exception)
                {
                    // Exception thrown because Mutex is not open signaling the Solver Manager Process is not active.
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the last written port number.
        /// </summary>
        /// <returns></returns>
        private static int GetSolverManagerPort()
        {
            // Returns -1 when the file is missing or its trimmed text is not an integer under the
            // invariant culture; for example "  8085\n" gives 8085 and "abc" gives -1.
            string portSpecifierPath = GetPortSpecifierPath();
            if (!File.Exists(portSpecifierPath))
            {
                return -1;
            }
            string portText = File.ReadAllText(portSpecifierPath).Trim();

            int port;
            if (!int.TryParse(portText, NumberStyles.Integer, CultureInfo.InvariantCulture, out port))
            {
                return -1;
            }
            return port;
        }

        /// <summary>
        /// Both the launcher and the launched process find the same file as long as they share the
        /// same temp directory.
        /// </summary>
        public static string GetPortSpecifierPath()
        {
            string tempDirectory = System.IO.Path.GetTempPath();
            string portSpecifierPath = Path.Combine(tempDirectory, PortSpecifierFileName);
            return portSpecifierPath;
        }



        /// <summary>
        /// Gets a singleton object for the client.
        /// </summary>
        public static SolverManager Instance
        {
            get
            {
                // Created on first read and reused by every later Connect call.
                if (instance == null)
                {
                    instance = new SolverManager();
                }
                return instance;
            }
        }
    }
}
