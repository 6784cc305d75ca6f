/*
 * Declares the COM contract, under a fixed GUID, for the login, SQL, server date and program calls
 * that KNmMLSEC forwards to the WCF service; the AS_ data-provider methods are not part of this
 * interface.
 */
using System;
using System.Runtime.InteropServices; //importar esta libreria 

namespace KNmMLSECBD
{
    [GuidAttribute("3A8972D0-A693-4271-AB3E-62E2101F9396"), ComVisibleAttribute(true)]
    public interface IKNmMLSEC
    {
        void Set_Appserver(String valueA, String valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(String pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
