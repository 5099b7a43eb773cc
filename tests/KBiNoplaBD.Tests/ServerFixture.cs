using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using KBiNoplaBD;
using KBiNoplaServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KBiNoplaBD.Tests
{
    /// <summary>
    /// Hosts the stand-in application server in-process on a free localhost port.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public int Port { get; private set; }

        public ServiceHost Host { get; private set; }

        public ServerFixture()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Host = KBiNoplaService.Open(Port);
        }

        /// <summary>
        /// Closes the host, which ends every open session, and opens it again on the same port.
        /// </summary>
        public void Restart()
        {
            Host.Close();
            Host = KBiNoplaService.Open(Port);
        }

        /// <summary>
        /// A KBiNopla pointed at the host as a COM client does it, logged in when a user is given.
        /// </summary>
        public KBiNopla Connect(string user)
        {
            KBiNopla client = new KBiNopla();
            client.Set_Appserver("localhost", Port.ToString());
            if (user != null)
            {
                object dataOut;
                string error;
                Assert.Equal(0, client.ProgramLogin(new object[] { user, "clave" }, out dataOut, out error));
            }
            return client;
        }

        /// <summary>
        /// Whether the stand-in has received the call printed as this line.
        /// </summary>
        public static bool Received(string line)
        {
            lock (KBiNoplaService.Received)
            {
                return KBiNoplaService.Received.Contains(line);
            }
        }

        /// <summary>
        /// Shortens how long the client's channel, which KBiNopla keeps private, waits for an answer.
        /// </summary>
        public static void SetOperationTimeout(KBiNopla client, TimeSpan timeout)
        {
            object channel = typeof(KBiNopla).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            ((IContextChannel)channel).OperationTimeout = timeout;
        }

        public void Dispose()
        {
            Host.Close();
        }
    }
}
