/*
 * Exposes a COM-visible class that forwards each call from COM clients to a WCF session service
 * and turns WCF failures into COMExceptions. Set_Appserver must run first, because it builds the
 * channel from its two values. ProgramLogin then opens the session and stores its input.
 * InicializaServer replays those stored values and that input to rebuild the session when some
 * methods hit a communication failure or a timeout. Variant arguments are cast to the object[]
 * arrays the service contract expects, and several methods map DBNull to a one-element array
 * holding an empty string.
 */
using KBePacobBD.ServiceReference;
using Midas;
using System;
using System.ServiceModel;

namespace KBePacobBD
{
    /// <summary>
    /// COM-visible interface with a fixed GUID, so COM clients bind to the same interface identity
    /// on every registration.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("E7F4DF85-9904-4DF2-BC51-6F28D1270971")]

    public interface IKBePacob
    {
        void Set_Appserver(String valueA, String valueB);
        /// <summary>
        /// The input passed here is kept and replayed by the reconnect path, so a client should log
        /// in before calling methods that may reconnect.
        /// </summary>
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        Int32 Generic(Object pDataIN, out Object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual gives COM clients a dual class interface for both early and late binding, and the
    /// ProgId lets them create the object by name.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.ClassInterface(
    System.Runtime.InteropServices.ClassInterfaceType.AutoDual)]
    [System.Runtime.InteropServices.Guid("33A3278B-6A8A-4829-B255-1D32D8BA512B")]
    [System.Runtime.InteropServices.ProgId("KBePacobBD.KBePacob")]


    //----------
    // AppServer
    //----------
    public class KBePacob : IKBePacob, IAppServer, IDisposable
    {
        /// <summary>
        /// Session channel to the service, replaced on every Set_Appserver call; it stays null
        /// until that first call.
        /// </summary>
        private ServiceReference.IKBePacobWCF com;
        /// <summary>
        /// g_data_in holds the last login input for replay, and g_data_out receives the output of a
        /// replayed login.
        /// </summary>
        private Object g_data_in, g_data_out;
        /// <summary>
        /// g_valueA and g_valueB keep the Set_Appserver arguments so InicializaServer can rebuild
        /// the channel; g_Txterror receives the replayed login's error text.
        /// </summary>
        private string g_Txterror, g_valueA, g_valueB;
        /// <summary>
        /// Fixed notice, asking the user to sign in again, reported in place of the exception
        /// message on timeouts and on some communication failures.
        /// </summary>
        private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM activation needs a public parameterless constructor; no channel exists until
        /// Set_Appserver is called.
        /// </summary>
        public KBePacob()
        {
        }

        /// <summary>
        /// Rebuilds the channel, then repeats the login, because the contract requires a session
        /// and a new channel starts without one. Only a login result of 1 raises an exception. A
        /// communication failure inside ProgramLogin returns 0, so the caller's repeated call still
        /// goes ahead.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        #region IAppServer
        /// <summary>
        /// Forwards the update to the service. On a communication failure or timeout it reconnects
        /// and repeats the call once. The repeated call is outside any try, so its exceptions reach
        /// the caller unwrapped.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object result;
            try
            {
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which COM interop hands back as a Null
                // variant rather than an Empty one.
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                // FaultException is caught before CommunicationException, its base class, so a
                // fault raised by the service keeps its message and does not trigger a reconnect.
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result == null)
                {
                    return DBNull.Value;
                }
                return result;
            }
            catch (Exception ex)
            {
                // The type name and message are joined with no separator, e.g.
                // "System.InvalidCastException" followed directly by the message text.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Normalizes the COM arguments into the types the contract needs, then forwards them,
        /// reconnecting and retrying once on communication failures and timeouts.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The service receives an empty string rather than null when the client passes no
            // command text.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // DBNull becomes "" and then falls into the single-element branch below, so the
            // service receives {""}.
            if (Params is DBNull)
            {
                Params = "";
            }
            object[] array;
            // An object[] is passed through as is; any other value is wrapped, e.g. Params = 5
            // becomes {5}.
            if (Params is object[])
            {
                array = (object[])Params;
            }
            else
            {
                array = new object[1];
                array[0] = Params;
            }
            object result;
            try
            {
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                // Params is reset to "" after the call, so whatever the service wrote back into
                // the array is not returned to the caller.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other pass-through methods, the cast here runs before the try, so a non-array
        /// Data raises an InvalidCastException that reaches the caller unwrapped. Only
        /// communication failures are retried here; timeouts are not.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] array;
            if (Data is DBNull)
            {
                // DBNull from the client is sent as a one-element array holding an empty string.
                array = new object[] { "" };
            }
            else
            {
                array = (object[])Data;
            }
            try
            {

                return com.AS_DataRequest(ProviderName, array);
            }
            catch (FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_DataRequest(ProviderName, array);
            }
            catch (TimeoutException ex)
            {
                // A timeout does not reconnect here; it is reported as the exception type name
                // followed by the fixed sign-in notice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same pattern with no arguments: faults keep their message, communication failures
        /// reconnect and retry once, and timeouts report the fixed notice.
        /// </summary>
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
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// OwnerData is passed by reference on both attempts, so the caller sees whatever the last
        /// successful call wrote into it.
        /// </summary>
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
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Row is forwarded without conversion, relying on the contract's known object[] type for
        /// arrays.
        /// </summary>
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
            catch (CommunicationException)
            {
                this.InicializaServer();

                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// This method never reconnects, even on a communication failure.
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
            catch (CommunicationException ex)
            {
                // A communication failure is rethrown with its own message only, without the type
                // name prefix.
                throw new System.Runtime.InteropServices.COMException(ex.Message);

            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        #endregion

        #region public/private methods
        /// <summary>
        /// Stores both values for later reconnection and replaces com with the Channel from a new
        /// service wrapper built from them.
        /// </summary>
        public void Set_Appserver(String valueA, String valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKBePacobWCF>(valueA, valueB).Channel;
            return;
        }
        #endregion
        #region IKBePacob
        /// <summary>
        /// Casts the variant to object[], logs in, and returns the service's result code. It throws
        /// only on service faults and unexpected errors.
        /// </summary>
        public Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast so InicializaServer replays exactly what the client
                // passed.
                g_data_in = p_data_in;
                Object[] data_in = (object[])p_data_in;


                object[] data_out;
                int i = com.ProgramLogin(data_in, out data_out, out p_txtError);
                p_data_out = data_out;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                // Communication failures and timeouts do not throw; they return 0 with a boxed 0
                // as output and the exception message as error text.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (System.TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        public Int32 Generic(Object pDataIN, out Object pDataOUT)
        {

            Object[] data_in;
            // DBNull is sent as {""}. Any other value must be an object[], and this cast runs
            // before the try, so a wrong type is not wrapped in a COMException.
            if (pDataIN is DBNull)
            {
                data_in = new Object[] { "" };
            }
            else
            {
                data_in = (object[])pDataIN;
            }


            try
            {

                Object[] data_out;
                int i = com.Generic(data_in, out data_out);
                pDataOUT = data_out;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }

            catch (System.ServiceModel.CommunicationException ex)
            {
                // Generic never reconnects; both communication failures and timeouts report the
                // type name and the fixed notice.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the date and time supplied by the service. Its error messages, like those of the
        /// methods below, separate the type name from the text with two spaces.
        /// </summary>
        public System.DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }

        }

        /// <summary>
        /// Forwards the code string unchanged, and reports failures without retrying.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The cast is inside the try, so a non-array argument surfaces as a COMException prefixed
        /// with "System.InvalidCastException".
        /// </summary>
        public void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT)
        {
            try
            {
                object[] array = (object[])pArrPrograma;
                object[] data_out;

                com.BuscarPathProgramaArreglo(array, pStParams, pStTipUsua, pStCodUsua, out data_out);
                pDataOUT = data_out;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result; the argument must be an object[].
        /// </summary>
        public int GenerarRMT(Object pDataIN)
        {

            try
            {
                object[] array = (object[])pDataIN;
                return com.GenerarRMT(array);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the array and returns nothing; failures are reported without a retry.
        /// </summary>
        public void AsignaEmpresa(Object pDataIN)
        {
            try
            {
                object[] array = (object[])pDataIN;
                com.AsignaEmpresa(array);
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }

            catch (System.TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the request through the service and returns its result code, output array and error
        /// text. On a communication failure or timeout it reconnects and repeats the call once,
        /// outside any try.
        /// </summary>
        public int EjecutarSQL(Object pDataIN, out Object pDataOUT, out string pStError)
        {
            try
            {
                object[] array = (object[])pDataIN;
                object[] data_out;
                int i = com.EjecutarSQL(array, out data_out, out pStError);
                pDataOUT = data_out;
                return i;
            }
            catch (System.ServiceModel.FaultException fe)
            {
                throw new System.Runtime.InteropServices.COMException(fe.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                // The input is cast again and the same variable is reused as the out argument, so
                // after the call it holds the service's output array.
                object[] inDataOUT = (object[])pDataIN;

                int i = com.EjecutarSQL(inDataOUT, out inDataOUT, out pStError);
                pDataOUT = inDataOUT;
                return i;
            }
            catch (System.TimeoutException)
            {
                this.InicializaServer();
                object[] inDataOUT = (object[])pDataIN;

                int i = com.EjecutarSQL(inDataOUT, out inDataOUT, out pStError);
                pDataOUT = inDataOUT;
                return i;
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Takes no action when called.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
            return;

        }

        #region IDisposable Support
        /// <summary>
        /// Releases the channel if Set_Appserver ever created one.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                // Close on a faulted channel throws, so a faulted channel is aborted instead, and
                // any other state is closed normally.
                if (((IClientChannel)this.com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((ICommunicationObject)this.com).Close();
                }
            }
        }
        #endregion
    }
}
