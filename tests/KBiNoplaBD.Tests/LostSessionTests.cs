using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KBiNoplaBD.Tests
{
    /// <summary>
    /// The session is lost by closing the stand-in's host and opening it again on the same port.
    /// Under Mono the first call on the lost session fails with a TimeoutException (later calls on
    /// that channel with an IOException), so each case below is the first call after a restart. For
    /// the same reason AS_ApplyUpdates and EjecutarSQL, which send nothing again after a timeout,
    /// report a lost session here with the idle-time message.
    /// </summary>
    public class LostSessionTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture server;

        public LostSessionTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void RetryingCallsReconnectAndLogInAgain()
        {
            KBiNopla client = server.Connect("luis");
            int errorCount;
            int recsOut;
            object ownerData = "";
            object parameters = "";
            client.AS_ApplyUpdates("Perdida", "fila", 0, out errorCount, ref ownerData);
            server.Restart();
            Assert.Equal(new object[] { "fila" }, client.AS_GetRecords("Perdida", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        }

        [Fact]
        public void CallsThatDoNotRetryReportTheLostSession()
        {
            KBiNopla client = server.Connect("luis");
            object dataOut;
            string error;

            server.Restart();
            COMException idle = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", idle.Message);

            client = server.Connect("luis");
            server.Restart();
            Assert.Equal(0, client.ProgramLogin(new object[] { "luis", "clave" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }
    }
}
