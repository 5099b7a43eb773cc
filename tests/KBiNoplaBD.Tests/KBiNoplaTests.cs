using System.Runtime.InteropServices;
using Xunit;

namespace KBiNoplaBD.Tests
{
    /// <summary>
    /// Each job through KBiNopla, joined to the stand-in server over net.tcp on localhost.
    /// </summary>
    public class KBiNoplaTests : IClassFixture<ServerFixture>
    {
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
    }
}
