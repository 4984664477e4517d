/*
 * Declares the COM-visible contract for the login and utility calls that KNmDouen forwards to the
 * remote service; data travels as object so COM clients can pass variant arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmDouenBD
{
    [ComVisible(true)]
    [Guid("4A75D640-135D-4281-BB1C-C16E95F00DBE")]
    public interface IKNmDouen
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A return of 1 means the login failed; KNmDouen's reconnect logic treats that value as an
        /// error.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
