using System;
using System.Runtime.InteropServices;
using KBiNoplaBD;

namespace KBiNoplaExample
{
    /// <summary>
    /// Does what a COM client does with KBiNopla: points it at the application server and logs in;
    /// unless the login failed, asks for the server's date, stores one record and reads it back;
    /// then closes the channel.
    /// Arguments: HOST PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KBiNopla server = new KBiNopla();
            try
            {
                server.Set_Appserver(args[0], args[1]);

                object dataOut;
                string error;
                int login = server.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + login + ", data: " + Show(dataOut) + ", error: " + error);
                if (login == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());

                    int errorCount;
                    object ownerData = "";
                    server.AS_ApplyUpdates("Ejemplo", new object[] { args[2], DateTime.Now.ToString("s") }, 0, out errorCount, ref ownerData);
                    Console.WriteLine("AS_ApplyUpdates: errors " + errorCount);

                    int recsOut;
                    object parameters = "";
                    object records = server.AS_GetRecords("Ejemplo", -1, out recsOut, 0, "", ref parameters, ref ownerData);
                    Console.WriteLine("AS_GetRecords: " + recsOut + " record(s): " + Show(records));
                }

                server.Dispose();
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", Array.ConvertAll(items, Show)) + "}";
        }
    }
}
