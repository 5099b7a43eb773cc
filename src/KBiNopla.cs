/*
 * Lets COM clients call a remote server through a session-based WCF channel: each public method
 * turns its COM arguments into the object[] shapes of IKBiNoplaWCF, forwards them on the channel
 * held in com and reports every failure as a COMException. Set_Appserver must be called first,
 * because it builds the channel and stores the host and port, and ProgramLogin stores the login
 * input. InicializaServer uses those three saved values to build a new channel and log in again
 * when a CommunicationException interrupts any AS_ method except AS_Execute, or EjecutarSQL; that
 * call is then repeated once. The remaining methods do not reconnect and map each failure straight
 * to a COMException. Dispose ends the channel, closing it, or aborting it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using System.ServiceModel.Channels;
using KBiNoplaBD.ServiceReference;
using KactusDiscovery;

namespace KBiNoplaBD
{
    #region ComVisible

    [ComVisible(true), GuidAttribute("5BF658EA-3A1B-4C20-943D-08D701340FF8"), ProgId("KBiNoplaBD.KBiNopla"), ClassInterface(ClassInterfaceType.AutoDual)]
    public class KBiNopla : IKBiNopla, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the server. It is null until Set_Appserver runs, so a call made before that
        /// raises a NullReferenceException, which the general handler turns into a COMException
        /// naming that type. Each reconnect replaces it.
        /// </summary>
        private IKBiNoplaWCF com;
        /// <summary>
        /// Login input saved by ProgramLogin so that InicializaServer can replay the same login
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of that replayed login; nothing in this class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of the replayed login, raised by InicializaServer when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver, so that reconnects go to the same host and port.
        /// </summary>
        private string g_host;
        private string g_port;
        /// <summary>
        /// Appended to the exception type name when a call fails with a communication failure or a
        /// timeout.
        /// </summary>
        readonly string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        #region Midas
        /// <summary>
        /// A communication failure rebuilds the channel, logs in again and retries once; an error in
        /// the retry is not caught here and reaches the caller as it is. A timeout is not retried.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is replaced by DBNull.Value, which COM interop hands to the caller
                // as a Null variant instead of an Empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (FaultException ei)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the CommunicationException one. That order reports server-side faults with
                // their own message and keeps them from triggering a reconnect.
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // InicializaServer replaces com, so the repeated call below runs on the new
                // channel; a failed re-login throws from there and the call is not repeated.
                InicializaServer();
                object result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException ei)
            {
                // The server may already have applied the delta, so it is not sent again.
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Reads records from a named provider. This is the only method that also reconnects and
        /// repeats the call once after a timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Turns COM nulls into values the contract accepts: a null CommandText becomes "", and
            // a DBNull Params becomes "", which the branch below wraps as { "" }.
            if (CommandText == null) { CommandText = ""; }
            if (Params is DBNull) { Params = ""; }

            object[] pv_Params;
            // An object[] is passed through unchanged and any other value becomes a one-element
            // array; for example Params = 7 gives { 7 }, and a null Params gives { null }.
            if (Params is object[] && Params != null && !(Params is DBNull))
            {
                pv_Params = (object[])Params;
            }
            else 
            {
                pv_Params = new object[] { Params };
            }

            try
            {
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pv_Params, ref OwnerData);
                // Params comes back to the caller as "", whatever the server wrote into pv_Params.
                Params = "";

                return result;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pv_Params, ref OwnerData);
                Params = "";

                return result;
            }
            catch (TimeoutException)
            {
                // A timeout gets the same treatment as a lost connection: a new channel, a new
                // login and one more attempt. An error in that attempt reaches the caller
                // unwrapped.
                InicializaServer();
                object result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pv_Params, ref OwnerData);
                Params = "";

                return result;
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            // Declared outside the try so that the handler for CommunicationException can send the
            // already converted array again.
            object[] tmp = null;
            try
            {
                // DBNull becomes { "" }. Any other value must already be an object[]; otherwise
                // the InvalidCastException goes through the general handler and reaches the caller
                // as a COMException.
                if (!(Data is DBNull))
                {
                    tmp = (Object[])Data;
                }
                else
                {
                    tmp = new object[] { "" };
                }
                return com.AS_DataRequest(ProviderName, tmp);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, tmp);
            }
            catch (TimeoutException ei)
            {
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Asks the server for its provider names, reconnecting and asking once more after a lost
        /// connection.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ei)
            {
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference, so whatever the server returns in it reaches the COM
        /// caller, on the repeated call as well.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ei)
            {
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        /// <summary>
        /// Row and RequestType are forwarded untouched; only the provider name and OwnerData are
        /// shared with the other AS_ calls.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ei)
            {
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException ei)
            {
                // AS_Execute does not reconnect. A lost connection goes back as a COMException
                // carrying only its message, without the type name.
                throw new COMException(ei.Message);
            }
            catch (TimeoutException ei)
            {
                throw new COMException(ei.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }
        #endregion

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the cast, so that even a login that fails still leaves the input
                // InicializaServer will replay.
                g_data_in = p_data_in;
                object[] datain = (Object[])p_data_in;
                object[] dataout;

                 // The server's return code is passed through as is; InicializaServer treats 1 as
                 // a failed login.
                 int a = com.ProgramLogin(datain, out dataout, out p_txtError);
                 p_data_out = dataout;
                 return a;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Ex)
            {
                // Communication failures and timeouts are not thrown. The method returns 0, with a
                // boxed 0 in p_data_out and the exception text in p_txtError. Because
                // InicializaServer only treats 1 as a failure, a re-login that hits such an error
                // still lets the caller go on to its repeated call.
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (TimeoutException Ex)
            {
                p_data_out = 0;
                p_txtError = Ex.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                // Other errors go back with their message alone, without the type name that most
                // other methods add.
                throw new COMException(Ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] datain;
            // DBNull becomes { "" }. The cast of any other value happens outside the try, so an
            // input that is not an array reaches the caller as an InvalidCastException, not as a
            // COMException.
            if (pDataIN is System.DBNull)
            {
                datain = new object[] { "" };
            }
            else 
            {
                datain = (Object[])pDataIN;
            }
            
            try
            {
                object[] dataout;
                int a = com.Generic(datain, out dataout);
                pDataOUT = dataout;

                return a;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                // Generic does not reconnect. Communication failures and timeouts both end as a
                // COMException made of the type name followed directly by Message.
                throw new COMException(Exc1.GetType().FullName + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // Like ActualizarSalidas, BuscarPathProgramaArreglo, GenerarRMT, AsignaEmpresa and
                // ManageTransaction, this call is never repeated. Their COMException texts put two
                // spaces between the type name and the message.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so an argument that is not an array is reported as a
                // COMException naming InvalidCastException. GenerarRMT, AsignaEmpresa, EjecutarSQL
                // and ManageTransaction handle this the same way.
                object[] data = (Object[])pArrPrograma;
                object[] DataOut;

                com.BuscarPathProgramaArreglo(data, pStParams, pStTipUsua, pStCodUsua, out DataOut);
                // The output array goes back to COM as a plain object.
                pDataOUT = DataOut;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] pData = (Object[])pDataIN;
                // Returns the server's integer result unchanged.
                return com.GenerarRMT(pData);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (Object[])pDataIN;
                com.AsignaEmpresa(pData);
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDatain = (Object[])pDataIN;
                object[] pDataout;
                // The return code and pStError come straight from the server; this wrapper does
                // not interpret them.
                int a = com.EjecutarSQL(pDatain, out pDataout, out pStError);
                pDataOUT = pDataout;
                return a;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // pDataIN is cast again because pDatain is scoped to the try block. The statement
                // is then sent a second time on the new channel.
                InicializaServer();
                object[] pDatain = (Object[])pDataIN;
                object[] pDataout;
                int a = com.EjecutarSQL(pDatain, out pDataout, out pStError);
                pDataOUT = pDataout;
                return a;
            }
            catch (TimeoutException Exc1)
            {
                // The server may already have run the statement, so it is not sent again.
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int ManageTransaction(object pDataIn, out object pDataOut, out string pStError)
        {
            try
            {
                object[] pDataInC = (Object[])pDataIn;
                object[] pDataOutC;
                // The status and error text come straight from the server. Unlike EjecutarSQL, a
                // lost connection is reported rather than retried.
                int st = com.ManageTransaction(pDataInC, out pDataOutC, out pStError);
                pDataOut = pDataOutC;
                return st;
            }
            catch (FaultException ei)
            {
                throw new COMException(ei.Message);
            }
            catch (System.ServiceModel.CommunicationException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Exc1)
            {
                throw new COMException(Exc1.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        #region Metodos Disponibles Sin autentificacion

        /// <summary>
        /// Rebuilds the channel from the saved host and port, then repeats ProgramLogin with the
        /// saved login input, so Set_Appserver and ProgramLogin must both have run earlier. A
        /// result of 1 is raised as a COMException with the server's error text, which stops the
        /// caller before its repeated call. There is no loop here; a second communication failure
        /// during the caller's retry propagates.
        /// </summary>
        private void InicializaServer()
        {
            this.Set_Appserver(g_host, g_port);

            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Saves host and port so that InicializaServer can reconnect to the same endpoint later.
        /// </summary>
        public void Set_Appserver(string host, string port)
        {
            this.g_host = host;
            this.g_port = port;

            // A new channel is created on every call; the one it replaces is aborted first.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            // The contract requires a session and each new channel starts its own, which is why
            // InicializaServer follows this with ProgramLogin.
            com = new ServiceWrapper<IKBiNoplaWCF>(host, port).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // The cast to IClientChannel relies on the WCF channel proxy implementing that
            // interface. Dispose leaves com set.
            if (com != null)
            {
                // Close throws on a channel in the Faulted state, so such a channel is aborted;
                // otherwise Close ends the session gracefully.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)com).Abort();
                }
                else
                {
                    ((IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
    #endregion
}
