// Rules of the back-end stand-in (see Server.cs): each call of IKBeSolicWCF is answered from its
// input. One object per session; the provider store is the server's, shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using KBeSolicBD.ServiceReference;

namespace KBeSolicServer
{
    public class KBeSolicService : IKBeSolicWCF
    {
        private readonly Dictionary<string, List<object>> providers;

        public bool LoggedIn { get; private set; }

        public KBeSolicService(Dictionary<string, List<object>> providers)
        {
            this.providers = providers;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            bool valid = pDataIN.Length > 1 && Convert.ToString(pDataIN[0]) != "" && Convert.ToString(pDataIN[1]) != "";
            LoggedIn |= valid;
            pDataOUT = valid ? new object[] { pDataIN[0] } : new object[0];
            pStError = valid ? "" : "Usuario o clave invalidos";
            return valid ? 0 : 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<object>();
                }
                providers[ProviderName].AddRange((object[])Delta);
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] rows = new object[0];
            lock (providers)
            {
                if (providers.TryGetValue(ProviderName, out List<object> list))
                {
                    rows = list.Take(Count < 0 ? list.Count : Count).ToArray();
                }
            }
            RecsOut = rows.Length;
            return rows;
        }

        /// <summary>
        /// One string: the contract gives this operation no known type for an object array.
        /// </summary>
        public object AS_GetProviderNames()
        {
            lock (providers)
            {
                return string.Join(",", providers.Where(p => p.Value.Count > 0).Select(p => p.Key));
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Echo(pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int ProcesarReintegro(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        public int Aprobar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Echo(pDataIn, out pDataOut, out pStError);
        }

        private static int Echo(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
