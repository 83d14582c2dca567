// The solver manager's server process: serves one SolverManager over .NET remoting.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using Melmedex.SolverManager.ServerLib.ClientApi;

namespace Melmedex.SolverManager.Server
{
    static class Program
    {
        /// <summary>Serves the manager at tcp://localhost:PORT/SolverMgr.rem until Terminate.</summary>
        static void Main()
        {
            ServerLib.SolverManager.RegisterProcess();

            // The same channel settings as the client's: low type filter level.
            BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
            provider.TypeFilterLevel = TypeFilterLevel.Low;
            IDictionary properties = new Hashtable();
            properties["port"] = 0; // A free port.
            properties["bindTo"] = "127.0.0.1";
            TcpChannel channel = new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), provider);
            ChannelServices.RegisterChannel(channel, false);

            ServerLib.SolverManager manager = new ServerLib.SolverManager();
            RemotingServices.Marshal(manager, "SolverMgr.rem");
            // Its lease would run out after five idle minutes and disconnect it: renewed, it lives until Terminate.
            ILease lease = (ILease)RemotingServices.GetLifetimeService(manager);

            int port = new Uri(channel.GetUrlsForUri("SolverMgr.rem")[0]).Port;
            File.WriteAllText(SolverManagerClient.GetPortSpecifierPath(), port.ToString(CultureInfo.InvariantCulture));

            while (!ServerLib.SolverManager.IsExiting) {
                lease.Renew(TimeSpan.FromMinutes(1));
                Thread.Sleep(250);
            }
        }
    }
}
