using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmDouenBD;
using KNmDouenWCF;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KNmDouenBD.Tests
{
    /// <summary>
    /// The stand-in application server on a free loopback port and a client connected to it as
    /// the example connects.
    /// </summary>
    public class Session : IDisposable
    {
        public readonly int Port;
        public ServiceHost Host;
        public readonly KNmDouen Client = new KNmDouen();

        public Session(string user = "ana")
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Host = AppServer.Open(Port);
            Client.Set_Appserver("localhost:" + Port, "KNmDouenWCF");
            if (user != null)
            {
                object dataOut;
                string error;
                Assert.Equal(0, Client.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error));
            }
        }

        /// <summary>
        /// Runs the call and returns what the server wrote to its console meanwhile.
        /// </summary>
        public static string ServerConsole(Action call)
        {
            TextWriter original = Console.Out;
            StringWriter captured = new StringWriter();
            Console.SetOut(captured);
            try { call(); }
            finally { Console.SetOut(original); }
            return captured.ToString();
        }

        public void Dispose()
        {
            Host.Abort();
        }
    }
}
