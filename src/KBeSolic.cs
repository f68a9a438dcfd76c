/*
 * Exposes a session-based WCF service to COM clients. KBeSolic implements IKBeSolic and the
 * IAppServer calls by forwarding each one to a channel built from a saved host and port. Object
 * arguments from COM are cast or wrapped into object arrays for the service, and results go back
 * as Object. Set_Appserver must run first to create the channel, and ProgramLogin comes next. The
 * login input is kept so that most IAppServer methods can rebuild the channel, log in again and
 * retry once after a CommunicationException. Most failures reach the client as COMException.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using Midas;
using KactusDiscovery;
using KBeSolicBD.ServiceReference;

namespace KBeSolicBD
{
    /// <summary>
    /// COM registration: AutoDual generates a class interface that supports both early and late
    /// binding, and COM clients create the object by its ProgId.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("DFEA928D-59C2-4687-BD4C-3D1AA9E159EC")]
    [ProgId("KBeSolicBD.KBeSolic")]
    public class KBeSolic : IKBeSolic, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service. The contract requires a session, so the server-side login
        /// belongs to this channel and is lost when the channel is replaced. The field is null
        /// until Set_Appserver runs, and a call made before then fails with a
        /// NullReferenceException that the catch-all handlers wrap as COMException.
        /// </summary>
        private IKBeSolicWCF com;
        
        /// <summary>
        /// Last input passed to ProgramLogin. It is stored before the call is made, so
        /// InicializaServer can replay the same login on a new channel.
        /// </summary>
        private Object g_data_in;
        /// <summary>
        /// These two receive the output and error text of the login that InicializaServer replays.
        /// Only the error text is read, to build the exception when that login fails.
        /// </summary>
        private Object g_data_out;
        private string g_Txterror;

        /// <summary>
        /// Host and port from the last Set_Appserver call, which InicializaServer reuses to build
        /// the replacement channel.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Text that is appended to the exception type name when a call times out, and also on
        /// communication failures in the business methods other than ProgramLogin. It tells the
        /// user that the inactivity time was exceeded and to log in again.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        
        /// <summary>
        /// COM activation through the ProgId needs a public parameterless constructor. No channel
        /// is created here.
        /// </summary>
        public KBeSolic()
        {
            
        }

        /// <summary>
        /// Reconnects after a communication failure. It builds a new channel from the saved host
        /// and port and replays the saved login on it, so the call that is retried afterwards runs
        /// in a logged-in session.
        /// </summary>
        private void InicializaServer() {

            // This replaces com with a fresh channel. Set_Appserver aborts the faulted one.
            this.Set_Appserver(g_host,g_port);

            // A nonzero login result stops the retry and throws the server's error text.
            // ProgramLogin returns 0 on a timeout, so a replayed login that times out passes this
            // check, and the caller's retry still runs on the new channel.
            if (this.ProgramLogin(g_data_in, out g_data_out,out g_Txterror) != 0) {
                throw new COMException(g_Txterror);
            }


        }

        #region IKBeSolic Members

        /// <summary>
        /// Saves the host and port and opens a new channel. Calling it again, for example to switch
        /// server, drops the login made on the old channel, so ProgramLogin has to run again after
        /// it.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;

            // Each call creates a new channel, so a session opened on the previous channel,
            // including its login, does not carry over. The previous channel is aborted first.
            if (com != null)
            {
                ((IClientChannel)com).Abort();
            }
            com = new ServiceWrapper<IKBeSolicWCF>(valueA, valueB).Channel;

        }

        #region IAppServer Members

        /// <summary>
        /// Forwards an update delta, and the service fills in ErrorCount and OwnerData. A null
        /// result is returned as DBNull.Value, which COM clients receive as a Null variant. Of the
        /// IAppServer methods, only this one maps null this way.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object obj;
            
             try
             {
                 obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                 if (obj == null)
                 {
                     return DBNull.Value;
                 }
                 return obj;

             }
             catch (FaultException ex)
             {
                 // A fault means the server answered with an error, so the channel is still usable
                 // and no reconnect is tried. This handler must come before the
                 // CommunicationException handler because FaultException derives from
                 // CommunicationException.
                 throw new COMException(ex.Message);
             }
             catch (CommunicationException e)
             {
                 // Any other communication failure is treated as a lost session: the code
                 // reconnects, logs in again and repeats the call once. Exceptions from this retry
                 // are thrown inside the catch block, so the sibling handlers below never see
                 // them, and they reach the caller unwrapped.
                 InicializaServer();
                obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                 if (obj == null)
                 {
                     return DBNull.Value;
                 }
                 else { 
                 return obj;
                 }
             }
             catch (TimeoutException timeProblem)
             {
                 // Example message: the text "System.TimeoutException", then two spaces, then the
                 // inactivity text.
                 throw new COMException(timeProblem.GetType().FullName + "  " + Message);
             }
             catch (Exception ex)
             {
                 throw new COMException(ex.GetType().FullName + ex.Message);
             }

        }

        /// <summary>
        /// The contract takes Params as object[], so whatever the COM client passes is normalized
        /// into an array before it is forwarded.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object obj;
            
            // A null command text is sent as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes an empty string here and then falls into the wrapping branch below,
            // so it is sent as a one-element array that holds an empty string.
            if (Params is DBNull)
            {
                Params = "";
            }
            Object[] arrParams;
            // An array is passed on as is, and any other value is wrapped. For example, Params = 5
            // is sent as { 5 }, and a null Params is sent as a one-element array that holds null.
            if ((Params is object[]) && !(Params is DBNull))
            {
                arrParams = (object[])Params;
            }
            else
            {
                arrParams = new Object[1];
                arrParams[0] = Params;

            }

            try
            {
                obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                // On success the client always gets an empty string back in Params, and whatever
                // the service returned in arrParams is not copied back. RecsOut and OwnerData do
                // come back from the service.
                Params = "";
                return obj;

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {

                InicializaServer();
                obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrParams, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException timeProblem)
            {
                // Here the type name and the inactivity text are joined with no separator.
                throw new COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Sends Data to the service as an object array. DBNull becomes a one-element array that
        /// holds an empty string.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {


            Object [] arrData;
            if (!(Data is DBNull))
            {
                // This cast runs before the try block, so a Data value that is neither an array,
                // null nor DBNull throws InvalidCastException straight to the caller instead of a
                // COMException. A null Data reaches the service as a null array.
                arrData = (object[])Data;
            }
            else
            {
                arrData = new Object[1];
                arrData[0] = "";    
            }


            try
            {
                return com.AS_DataRequest(ProviderName, arrData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {

                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrData);
                
            }
            catch (TimeoutException timeProblem)
            {
                
                throw new COMException(timeProblem.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Takes no input. It follows the same fault, reconnect-and-retry-once and wrapping rules
        /// as AS_ApplyUpdates.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {

                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// OwnerData travels to the service and back by reference. On a communication failure the
        /// call is replayed once after reconnecting.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {

                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Row is passed through unchanged as object. The contract lists object[] as a known type,
        /// so an array can be serialized here.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {

                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
               
            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other IAppServer methods, this one does not reconnect or retry after a
        /// communication failure. It reports that failure as a COMException that carries only the
        /// WCF message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);

            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion
        #endregion

        #region IKBeSolic Members

        /// <summary>
        /// Logs in on the current channel. The input is saved before the call, so even a failed
        /// attempt is what InicializaServer will replay later.
        /// </summary>
        public int ProgramLogin(Object p_data_in, out object p_data_out, out string p_txtError)
        {
            
            try
        {
            g_data_in = p_data_in;
            // A non-array input raises InvalidCastException, which the catch-all handler reports
            // as a COMException that carries only its message.
            object[] objArrPar= (object[])p_data_in;
           
            object[] arrPar;

            int response = com.ProgramLogin(objArrPar, out arrPar, out p_txtError);
          
            p_data_out=arrPar;
            return response;


        }
        
        catch (FaultException fe)
        {
            throw new COMException(fe.Message);
        }
        catch (CommunicationException ce)
        {
            // Both paths throw the communication message as COMException, and no reconnect is
            // attempted.
            if (((IClientChannel)com).State != CommunicationState.Opened)
            {
                throw new COMException(ce.Message);
            }
            throw new COMException(ce.Message);
        }
        catch (TimeoutException te)
        {
            // A timeout is not thrown. The method returns 0, with a boxed 0 as output and the
            // timeout message as the error text, so a caller that checks only the return value
            // sees success.
            p_data_out = 0;
            p_txtError = te.Message;
            return 0;
        }
        catch (Exception ex)
        {
            throw new COMException(ex.Message);
        }

            
        }
        


        /// <summary>
        /// General-purpose forwarding call. DBNull input is sent as { "" }, the same as in
        /// AS_DataRequest.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            
            Object[] objDataInTmp;
            if (pDataIN is DBNull)
            {
                objDataInTmp = new Object[1];
                objDataInTmp[0] = "";
            }
            else
            {
                // This cast runs outside the try block, so a non-array input fails with an
                // unwrapped InvalidCastException.
                objDataInTmp = (object[])pDataIN;
            }
              try {
                 
          
            object[] objDataOUTTmp;
            int intResponse = com.Generic(objDataInTmp, out objDataOUTTmp);
            pDataOUT = objDataOUTTmp;
            return intResponse;


        }
        
        catch (FaultException fe)
        {
            throw new COMException(fe.Message);
        }
        catch (CommunicationException ce)
        {
            // The business methods do not reconnect. A communication failure is reported as the
            // exception type name followed by the inactivity text.
            throw new COMException(ce.GetType().FullName + Message);
        }
        catch (TimeoutException te)
        {
            
            throw new COMException(te.GetType().FullName + Message);
        }
        catch (Exception ex)
        {
            throw new COMException(ex.GetType().FullName + ex.Message);
        }
            
        }

        /// <summary>
        /// Forwards directly, so the value comes from the service and not from this machine's
        /// clock.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {

            try
            {


                return com.BuscarFechaServidor();


            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code unchanged, and nothing comes back.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);


            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma is inside the try block, so a non-array input surfaces as
        /// COMException. pDataOUT receives the array that the service filled.
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] objProgrTmp = (object[])pArrPrograma;
                object[] objDataOUTTmp;
                com.BuscarPathProgramaArreglo(objProgrTmp, pStParams, pStTipUsua, pStCodUsua, out objDataOUTTmp);
                pDataOUT = objDataOUTTmp;
            }
            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }


        /// <summary>
        /// Returns the service's integer result unchanged.
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIN;

                return com.GenerarRMT(objDataInTmp);


            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        
        /// <summary>
        /// Forwards the array unchanged, and nothing comes back.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIN;
                com.AsignaEmpresa(objDataInTmp);

            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's result code and error text unchanged, and pDataOUT is the array
        /// the service filled.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIN;
                object[] objDataOUTTmp;
                int intResponse = com.EjecutarSQL(objDataInTmp, out objDataOUTTmp, out pStError);
                pDataOUT = objDataOUTTmp;
                return intResponse;


            }

            catch (FaultException fe)
            {
                throw new COMException(fe.Message);
            }
            catch (CommunicationException ce)
            {

                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException te)
            {
                throw new COMException(te.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the array unchanged and hands back the service's result code, output array and
        /// error text.
        /// </summary>
        public int Procesar(Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIn;
                object[] objDataOUTTmp;
                int intResponse = com.Procesar(objDataInTmp, out objDataOUTTmp, out pStError);
                pDataOut = objDataOUTTmp;
                return intResponse;



            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException timeProblem)
            {
                // Timeout handling here matches ProgramLogin: instead of throwing, the method
                // returns 0 with the timeout message in pStError and a boxed 0 as output.
                pDataOut = 0;
                pStError = timeProblem.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the same way as Procesar, but a timeout here is thrown as COMException with the
        /// inactivity text.
        /// </summary>
        public int ProcesarReintegro(Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIn;
                object[] objDataOUTTmp;
                int intResponse = com.ProcesarReintegro(objDataInTmp, out objDataOUTTmp, out pStError);
                pDataOut = objDataOUTTmp;
                return intResponse;



            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the same way as ProcesarReintegro, and a timeout is thrown with the inactivity
        /// text.
        /// </summary>
        public int Aprobar(Object pDataIn, out Object pDataOut, out string pStError)
        {
            try
            {
                object[] objDataInTmp = (object[])pDataIn;
                object[] objDataOUTTmp;
                int intResponse = com.Aprobar(objDataInTmp, out objDataOUTTmp, out pStError);
                pDataOut = objDataOUTTmp;
                return intResponse;



            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ce)
            {
                throw new COMException(ce.GetType().FullName + "  " + Message);


            }
            catch (TimeoutException timeProblem)
            {
                throw new COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        #region IDisposable Members


        /// <summary>
        /// Handler for the dispose within the using statement of the WCF proxy
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead. Otherwise Close ends the session normally.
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
        #region OnChannelFaulted
        private void OnChannelFaulted(object sender, EventArgs e)
        {
           
        }
        #endregion
    }
}
