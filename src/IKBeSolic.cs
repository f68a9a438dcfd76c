/*
 * Declares the COM-visible contract that KBeSolic implements, under a fixed interface GUID. Its
 * members mirror the business operations of the WCF service contract, but they take untyped Object
 * arguments and out values where the service uses object arrays.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace KBeSolicBD
{
    [Guid("41078EA5-B078-403D-A810-1481632ECFEA")]
    [ComVisible(true)]
    public interface IKBeSolic
    {
        /// <summary>
        /// Call this before any other member, because it creates the channel that the others use.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(Object p_data_in, out object p_data_out,out string p_txtError);
        int Generic(Object pDataIN, out Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
        int Procesar(Object pDataIn, out Object pDataOut, out string pStError);
        int ProcesarReintegro(Object pDataIn, out Object pDataOut, out string pStError);
        int Aprobar(Object pDataIn, out Object pDataOut, out string pStError);


    }
}
