/*
 * Forwards COM calls to a sessionful WCF channel and turns each service exception into a
 * COMException that a COM client can read. Set_Appserver must run before any other call, and
 * ProgramLogin keeps its input so InicializaServer can rebuild the channel and log in again.
 * Several methods use that reconnect to retry a call once after a communication failure; the rest
 * only report the failure. Inputs that arrive as DBNull or as single values are reshaped into
 * object arrays, because the service contract takes object[].
 */
using System;
using System.ServiceModel;
using KNmDouenBD.ServiceReference;
using System.Runtime.InteropServices;

using KactusDiscovery;

namespace KNmDouenBD
{
    /// <summary>
    /// COM clients create this class by its ProgId, and the AutoDual class interface exposes every
    /// public member for both early and late binding.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("58A76DC9-4225-43B2-8E8A-A4DAC8C7501A")]
    [ProgId("KNmDouenBD.KNmDouen")]
    public class KNmDouen : IKNmDouen, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel proxy behind every remote call. It stays null until Set_Appserver runs, so
        /// an earlier call fails inside its try block and reaches the caller as a COMException
        /// naming NullReferenceException.
        /// </summary>
        IKNmDouenWCF com;
        /// <summary>
        /// The last payload passed to ProgramLogin, kept so that InicializaServer can replay the
        /// login on a new channel.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// These two fields only receive the output of a replayed login; nothing else reads them
        /// apart from the error text in InicializaServer.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// The connection values from the last Set_Appserver call, reused whenever the channel is
        /// rebuilt.
        /// </summary>
        string g_valueA;
        string g_valueB;

        /// <summary>
        /// This text is appended to the exception's type name, so a timeout produces a message such
        /// as "System.TimeoutException" followed directly by this text. Some methods put no
        /// separator between the two parts and others insert two spaces.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmDouen()
        {
        }

        /// <summary>
        /// Depends on values stored by earlier calls to Set_Appserver and ProgramLogin. Any
        /// exception it throws escapes from the catch block that called it and replaces the
        /// original failure.
        /// </summary>
        private void InicializaServer()
        {
            // Aborts the broken channel and opens a new one with the stored connection values.
            Set_Appserver(g_valueA, g_valueB);

            // Only a return of 1 counts as failure. If the replayed login hits a communication
            // failure or timeout, ProgramLogin returns 0 instead of throwing, and the caller's
            // retry then runs on the new channel.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// On a communication failure it reconnects and retries once. On a timeout it reconnects but
        /// reports the inactivity message instead of sending the delta again, because the server may
        /// already have applied it. A second failure is not caught and reaches the caller as the raw
        /// exception. A FaultException is caught before CommunicationException because it derives
        /// from it; in the other order it would be retried instead of reported.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // .NET marshals DBNull to COM as a Null variant, so a null reply reaches the COM
                // client as Null rather than as an empty reference.
                if (response == null) return DBNull.Value;
                else return response;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Rebuilds the channel and logs in again before the one retry below.
                InicializaServer();

                // The retry is not inside a try block, so a second failure reaches the caller
                // unwrapped.
                object response = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (response == null) return DBNull.Value;
                else return response;
            }
            catch (System.TimeoutException timeProblem)
            {
                // The channel is rebuilt so that the next call can work, but this call is not
                // repeated.
                InicializaServer();

                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Reconnects and retries once on a communication failure or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {

            // A null CommandText is sent as an empty string instead.
            if (CommandText == null) CommandText = "";
            // The service needs an array, so Params is normalized first. DBNull becomes {""}, a
            // single value such as 5 becomes {5}, and an object[] is passed through unchanged.
            if (Params is DBNull) Params = "";

            object[] Parametros;
            if (Params is object[])
            {
                Parametros = (object[])Params;
            }
            else
            {
                Parametros = new object[1];
                Parametros[0] = Params;
            }

            try
            {

                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                // After a successful call the caller's Params is set to an empty string; whatever
                // the service writes back into Parametros is not returned.
                Params = "";
                return response;

            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();

                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return response;
            }
            catch (System.TimeoutException)
            {
                // Unlike AS_ApplyUpdates, a timeout here is retried as well. The call reads data,
                // so repeating it is treated as acceptable.
                InicializaServer();

                object response = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref Parametros, ref OwnerData);
                Params = "";
                return response;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {

            object[] Datos;
            // Any non-DBNull Data is cast to object[]. null passes through as a null array, and
            // any other shape throws InvalidCastException. The cast runs before the try block, so
            // that exception is not wrapped in a COMException.
            if(!(Data is DBNull))
                Datos = (object[])Data;
            else
            {
                // DBNull is sent as a one-element array holding an empty string, matching how
                // Generic handles it.
                Datos= new object[1];
                Datos[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Only communication failures are retried; a timeout below is reported without
                // reconnecting.
                InicializaServer();

                return com.AS_DataRequest(ProviderName, Datos);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // A communication failure rebuilds the channel and retries once, with no guard on
                // the second attempt.
                InicializaServer();
                

                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Same single retry as the other provider calls; OwnerData is passed by ref again,
                // so the caller sees the value from the second attempt.
                InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException timeProblem)
            {

                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {

                // Row and RequestType are resent unchanged on the retry.
                InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException timeProblem)
            {

                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName+ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other provider calls, this one never reconnects or retries. Every failure is
        /// reported to the caller.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A communication failure is reported with its own message rather than the
                // inactivity text.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.TimeoutException timeProblem)
            {

                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName+ Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Opens a new channel with the given values and aborts the channel this replaces.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            // Abort closes the old channel without waiting and works in any state, including
            // Faulted, where Close would throw.
            if (com != null) ((IClientChannel)com).Abort();
            // The values are stored before the channel is created, so InicializaServer reuses them
            // even if creating the channel fails.
            g_valueA = valueA;
            g_valueB = valueB;
            // The wrapper's Channel becomes the proxy used by every later call.
            com = new ServiceWrapper<IKNmDouenWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            // Dispose does nothing if Set_Appserver was never called.
            if (com != null)
            {
                // WCF throws when Close is called on a faulted channel, so a faulted channel is
                // aborted and any other channel is closed normally.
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

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is saved before the call, so a later reconnect replays it even if this
                // login fails.
                g_data_in = p_data_in;

                object[] pDataOUT;

                // A non-array p_data_in causes an InvalidCastException, which the general catch
                // turns into a COMException.
                int response = com.ProgramLogin((object[])p_data_in, out pDataOUT, out p_txtError);

                p_data_out = pDataOUT;
                return response;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures and timeouts are not thrown. The method returns 0, sets
                // p_data_out to a boxed 0 and puts the error text in p_txtError. Because of this,
                // InicializaServer does not treat these failures as errors.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException timeProblem)
            {
                p_data_out = 0;
                p_txtError = timeProblem.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pDatosIN;
            // DBNull is sent as {""}; any other value must already be an object[] and is cast
            // inside the try block.
            if (pDataIN is DBNull)
            {
                pDatosIN = new object[1];
                pDatosIN[0] = "";
            }
            else
            {
                pDatosIN = (object[])pDataIN;
            }
            try
            {
                object[] pDatosOUT;
                int respuesta= com.Generic(pDatosIN, out pDatosOUT);
                pDataOUT = pDatosOUT;
                return respuesta;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // A communication failure is reported with the inactivity text rather than
                // retried. From here on no method reconnects except EjecutarSQL.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // The server's date and time are returned as the service gives them; failures are
                // reported with two spaces between type name and text.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The program code is forwarded as is, and there is no retry on any failure.
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }        
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDatosOUT;
                // pArrPrograma must be an object[]. A failed cast is inside the try block and
                // becomes a COMException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDatosOUT);
                pDataOUT = pDatosOUT;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }        
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // pDataIN must be an object[]; the service's integer result is returned unchanged.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }    
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // The same cast-and-forward pattern as GenerarRMT, with no result and no retry.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException timeProblem)
            {
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a communication failure. On a timeout it reconnects but
        /// reports the inactivity message, because the server may already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] pDataOUTA;
            int response;

            try
            {
                // The out values come straight from the service. On every exception path either a
                // retry sets them again or the method throws.
                response = com.EjecutarSQL((object[])pDataIN, out pDataOUTA, out pStError);
                pDataOUT = pDataOUTA;
                return response;
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The retry sends the original pDataIN again on the rebuilt channel, and its
                // failure is not caught.
                response = com.EjecutarSQL((object[])pDataIN, out pDataOUTA, out pStError);
                pDataOUT = pDataOUTA;
                return response;
            }
            catch (System.TimeoutException timeProblem)
            {
                // If the reconnect itself fails, its COMException replaces the inactivity message
                // below.
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(timeProblem.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }        
        }
    }
}
