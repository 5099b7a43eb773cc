using System;
using System.Runtime.InteropServices;
using KBiNoplaServer;
using Xunit;

namespace KBiNoplaBD.Tests
{
    /// <summary>
    /// Each job through KBiNopla, joined to the stand-in server over net.tcp on localhost.
    /// </summary>
    public class KBiNoplaTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// xUnit builds one fixture per test class, so every test here uses the same host and port.
        /// </summary>
        private readonly ServerFixture server;

        public KBiNoplaTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void ProgramLoginOpensTheSessionAndRefusesAnEmptyUser()
        {
            KBiNopla client = server.Connect(null);
            object dataOut;
            string error;

            COMException fault = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            Assert.Equal("Debe iniciar sesion con ProgramLogin antes de llamar a Generic", fault.Message);

            Assert.Equal(1, client.ProgramLogin(new object[] { "", "clave" }, out dataOut, out error));
            Assert.Equal("Usuario vacio: no se puede iniciar sesion", error);

            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, dataOut);
        }

        [Fact]
        public void ProviderDataIsStoredAndReadBack()
        {
            KBiNopla client = server.Connect("ana");
            int errorCount;
            int recsOut;
            object ownerData = "";

            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("Clientes", new object[] { "ana", 7 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = 5;
            object records = client.AS_GetRecords("Clientes", -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Assert.Equal(new object[] { new object[] { "ana", 7 } }, records);
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.True(ServerFixture.Received("AS_GetRecords \"Clientes\" -1 0 \"\" {5} \"\""));

            // DBNull parameters are sent as {""}.
            parameters = DBNull.Value;
            // Count 0 goes through Take(0), so no record comes back and recsOut is 0.
            client.AS_GetRecords("Clientes", 0, out recsOut, 0, "x", ref parameters, ref ownerData);
            Assert.Equal(0, recsOut);
            Assert.True(ServerFixture.Received("AS_GetRecords \"Clientes\" 0 0 \"x\" {\"\"} \"\""));

            // Contains rather than Equal, since providers stored by any session in the process are
            // listed as well.
            Assert.Contains("Clientes", (string)client.AS_GetProviderNames());
        }

        [Fact]
        public void ProviderRequestsReachTheServer()
        {
            KBiNopla client = server.Connect("ana");
            object ownerData = "dueno";
            object parameters = "p1";

            Assert.Equal(new object[] { 1, "a" }, client.AS_DataRequest("Pedidos", new object[] { 1, "a" }));
            // DBNull is sent as {""}, while a plain value such as 5 is refused with an
            // InvalidCastException.
            Assert.Equal(new object[] { "" }, client.AS_DataRequest("Pedidos", DBNull.Value));
            COMException cast = Assert.Throws<COMException>(() => client.AS_DataRequest("Pedidos", 5));
            Assert.StartsWith("System.InvalidCastException", cast.Message);

            Assert.Equal("dueno", client.AS_GetParams("Pedidos", ref ownerData));
            Assert.Equal(new object[] { 3 }, client.AS_RowRequest("Pedidos", new object[] { 3 }, 2, ref ownerData));
            client.AS_Execute("Pedidos", "borrar", ref parameters, ref ownerData);
            // AS_Execute returns nothing, so only the recorded line shows what was sent.
            Assert.True(ServerFixture.Received("AS_Execute \"Pedidos\" \"borrar\" \"p1\" \"dueno\""));
        }

        [Fact]
        public void ProgramCallsComeBackWithWhatTheServerMade()
        {
            KBiNopla client = server.Connect("ana");
            object dataOut;
            string error;

            // DBNull becomes {""}, so Generic echoes one item and returns 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);

            Assert.InRange(client.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            client.ActualizarSalidas("P01");
            Assert.True(ServerFixture.Received("ActualizarSalidas \"P01\""));

            client.BuscarPathProgramaArreglo(new object[] { "nomina" }, "par", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "nomina", "par", "A", "ana" }, dataOut);

            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));

            client.AsignaEmpresa(new object[] { "E7" });
            Assert.True(ServerFixture.Received("AsignaEmpresa \"E7\""));

            Assert.Equal(2, client.EjecutarSQL(new object[] { "consulta", 4 }, out dataOut, out error));
            Assert.Equal(new object[] { "consulta", 4 }, dataOut);
            Assert.Equal("", error);

            Assert.Equal(1, client.ManageTransaction(new object[] { "commit" }, out dataOut, out error));
            Assert.Equal(new object[] { "commit" }, dataOut);
        }

        [Fact]
        public void ChangesThatTimeOutAreNotSentAgain()
        {
            // The two calls go over separate sessions, so neither call is made on the other's
            // timed-out channel.
            KBiNopla updates = server.Connect("ana");
            KBiNopla sql = server.Connect("ana");
            // The 300 ms wait is shorter than the 1000 ms delay below, so the client gives up
            // while the server is still sleeping.
            ServerFixture.SetOperationTimeout(updates, TimeSpan.FromMilliseconds(300));
            ServerFixture.SetOperationTimeout(sql, TimeSpan.FromMilliseconds(300));
            int errorCount;
            object ownerData = "";
            object dataOut;
            string error;

            // The server carries each call out after the client has stopped waiting for it.
            KBiNoplaService.DelayMilliseconds = 1000;
            try
            {
                COMException applied = Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("Lentos", "fila", 0, out errorCount, ref ownerData));
                Assert.StartsWith("System.TimeoutException", applied.Message);
                COMException executed = Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "actualizar" }, out dataOut, out error));
                Assert.StartsWith("System.TimeoutException", executed.Message);
            }
            finally
            {
                // The delay is static, so leaving it set would slow every later call in the
                // process.
                KBiNoplaService.DelayMilliseconds = 0;
            }
        }

        [Fact]
        public void DisposeClosesTheChannel()
        {
            KBiNopla client = server.Connect("ana");
            object dataOut;

            client.Dispose();

            // Mono reports the closed channel as ObjectDisposedException, which Generic wraps.
            COMException closed = Assert.Throws<COMException>(() => client.Generic(new object[] { 1 }, out dataOut));
            Assert.StartsWith("System.ObjectDisposedException", closed.Message);
        }
    }
}
