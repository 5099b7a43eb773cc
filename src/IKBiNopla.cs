/*
 * Declares the COM-visible contract, under a fixed GUID, for the non-Midas server calls that
 * KBiNopla exposes to COM clients; its parameters are loosely typed objects that KBiNopla casts to
 * object[] before forwarding them to the WCF service.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiNoplaBD
{
    [ComVisible(true), Guid("B3014548-2BF3-491E-94C7-5FCAB82CEA6A")]
    public interface IKBiNopla
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        System.DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int ManageTransaction(object pDataIn, out object pDataOut, out string pStError);
    }
}
