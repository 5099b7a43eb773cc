// Stand-in for the application server that KBiNopla reaches over WCF: a whole server program that
// is not rebuilt here. It has no database and no business rules; it logs a session in by user
// name, keeps the provider data it is sent in memory and answers each call from that call's input
// and the session's state. It prints every call it receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KBiNoplaBD.ServiceReference;

namespace KBiNoplaServer
{
    /// <summary>
    /// One instance per session; the provider data is shared by all the host's sessions. Mono's
    /// dispatcher sends a FaultException's own message only when exception details are included.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBiNoplaService : IKBiNoplaWCF
    {
        private static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();

        /// <summary>
        /// Every call received, as its name followed by its arguments, in the order they came.
        /// </summary>
        public static readonly List<string> Received = new List<string>();

        /// <summary>
        /// How long each call waits after it is recorded before it is carried out and answered,
        /// as a slow server would; 0 unless a test sets it.
        /// </summary>
        public static int DelayMilliseconds;

        private string user;

        /// <summary>
        /// Opens the host on the given port of localhost, with the binding that ServiceWrapper uses.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KBiNoplaService));
            KnownTypesBehavior.Apply(host.AddServiceEndpoint(typeof(IKBiNoplaWCF), new NetTcpBinding(), "net.tcp://localhost:" + port + "/IKBiNoplaWCF"));
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("KBiNoplaServer listening on net.tcp://localhost:" + args[0] + "/IKBiNoplaWCF; Enter stops it.");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Prints and records the call; every call but ProgramLogin needs a logged-in session.
        /// </summary>
        private void Call(string name, params object[] args)
        {
            string line = name + " " + string.Join(" ", args.Select(Show));
            Console.WriteLine(line);
            lock (Received)
            {
                Received.Add(line);
            }
            Thread.Sleep(DelayMilliseconds);
            if (user == null && name != "ProgramLogin")
            {
                throw new FaultException("Debe iniciar sesion con ProgramLogin antes de llamar a " + name);
            }
        }

        private static string Show(object value)
        {
            object[] items = value as object[];
            if (value is string)
            {
                return "\"" + value + "\"";
            }
            return items == null ? Convert.ToString(value) : "{" + string.Join(",", items.Select(Show)) + "}";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("ProgramLogin", pDataIN[0]);
            string name = Convert.ToString(pDataIN[0]);
            if (name == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario vacio: no se puede iniciar sesion";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<object>();
                }
                providers[ProviderName].Add(Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Call("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            object[] records;
            lock (providers)
            {
                List<object> held;
                records = providers.TryGetValue(ProviderName, out held) ? held.ToArray() : new object[0];
            }
            if (Count >= 0)
            {
                records = records.Take(Count).ToArray();
            }
            RecsOut = records.Length;
            return records;
        }

        public object AS_GetProviderNames()
        {
            Call("AS_GetProviderNames");
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Call("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Call("AS_GetParams", ProviderName, OwnerData);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Call("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Call("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public int ManageTransaction(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call("ManageTransaction", pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return pDataIn.Length;
        }
    }
}
