/*
 * Exposes a COM-visible object that forwards Midas application-server calls and a set of named
 * server operations to a WCF service channel. Set_Appserver must run first, because it creates the
 * channel in com and records the host and port. ProgramLogin must also run before any retry,
 * because it records the login input that a reconnect replays. Several methods react to a dropped
 * connection by calling InicializaServer, which rebuilds the channel, logs in again and lets the
 * call be sent once more. Every other failure is turned into a COMException for the COM caller,
 * and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KBiResodBD.ServiceReference;
using KactusDiscovery;

namespace KBiResodBD
{
    /// <summary>
    /// The COM client creates this class through the ProgId and Guid. AutoDual generates a class
    /// interface from the public members, so changing their order or signatures changes what
    /// existing COM clients bind to.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ProgId("KBiResodBD.KBiResod"), ComVisible(true), Guid("075A033F-2CFF-403E-875A-D2923D55151D")]
    public class KBiResod : IKBiResod, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Holds the WCF channel. It stays null until Set_Appserver runs and is replaced on each
        /// reconnect. Set_Appserver and Dispose cast it to IClientChannel, so the object from
        /// ServiceWrapper.Channel must also implement that interface.
        /// </summary>
        private IKBiResodWCF com;

        /// <summary>
        /// Holds the raw input of the last ProgramLogin call. InicializaServer sends it again to
        /// rebuild the server session on a new channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login in InicializaServer. No other code in this
        /// class reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of the replayed login. InicializaServer puts it into the
        /// COMException it throws when the replay returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Host from the last Set_Appserver call, reused when the channel is rebuilt.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// This inactivity notice is appended to the exception type name in the timeout and
        /// communication paths. Some methods join the two directly and others put two spaces
        /// between them.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object result = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null result is returned as DBNull.Value, so COM interop hands the caller a
                // null variant rather than an empty one.
                if (result == null)
                    return DBNull.Value;
                else
                    return result;
            }
            catch (FaultException e)
            {
                // FaultException derives from CommunicationException, so this catch must stay
                // above the next one. A fault reported by the server passes its message through
                // unchanged and is never retried.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // Rebuilds the channel and replays the login, then sends the same delta once more.
                // An exception from this second attempt is not caught here and reaches the caller
                // unwrapped.
                this.InicializaServer();
                object result2 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (result2 == null)
                    return DBNull.Value;
                else
                    return result2;
            }
            catch (TimeoutException e)
            {
                // The server may have applied the delta already, so it is not sent again.
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                // The exception type name and its message are joined with no separator.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null)
                CommandText = "";
            // A DBNull Params becomes an empty string, which the else branch then wraps. For
            // example, DBNull becomes "" and then the array { "" }.
            if (Params is DBNull)
                Params = "";
            object[] pParams;
            // An array from the caller is passed through as is, and any other single value is
            // wrapped in a one-element array, because the contract takes object[].
            if (Params is object[])
            {
                pParams = (object[])Params;
            }
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }
            try
            {
                object result = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call. Whatever the
                // server returns through pParams is not copied back.
                Params = "";
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The same pParams array is resent on the new channel after InicializaServer has
                // logged in again.
                object result2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return result2;
            }
            catch (TimeoutException)
            {
                // A timeout here is handled like a dropped connection: reconnect, log in again,
                // and read once more. AS_ApplyUpdates does not resend after a timeout.
                this.InicializaServer();
                object result2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);
                Params = "";
                return result2;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objs;
            // Any non-DBNull Data is cast to object[]. The cast sits outside the try block, so a
            // non-array value raises InvalidCastException to the caller without the COMException
            // wrapper.
            if (!(Data is DBNull))
            {
                objs = (object[])Data;
            }
            else
            {
                // DBNull is sent as the one-element array { "" }.
                objs = new object[1];
                objs[0] = "";
            }
            try
            {
                return this.com.AS_DataRequest(ProviderName, objs);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_DataRequest(ProviderName, objs);
            }
            catch (TimeoutException e)
            {
                // Unlike AS_GetRecords, a timeout here is not retried. The caller receives the
                // exception type name followed by the inactivity message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetProviderNames()
        {
            try
            {
                // AS_GetProviderNames, AS_GetParams and AS_RowRequest share one pattern: a single
                // retry after reconnecting on a communication failure, and no retry on a timeout.
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The retried call is not guarded, so a second failure propagates as the channel
                // threw it.
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by reference to the channel, so any change the server makes
                // comes back to the COM caller.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The retry reuses the same Row and RequestType values after the login has been
                // replayed.
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // AS_Execute never reconnects. A communication failure is reported with its
                // message alone, without the type name.
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the cast and the call. Even a login that later fails
                // becomes the data InicializaServer replays.
                g_data_in = p_data_in;
                // A non-array input throws InvalidCastException, which the final catch reports as
                // a COMException carrying only the message.
                object[] arrPrograma = (object[])p_data_in;
                object[] pDataOUT;
                int result = this.com.ProgramLogin(arrPrograma, out pDataOUT, out p_txtError);
                // The object[] from the server is boxed into the object out parameter for COM.
                p_data_out = pDataOUT;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // A communication failure is reported through the return value 0 and p_txtError
                // instead of an exception, and p_data_out becomes a boxed 0. InicializaServer only
                // throws when the result is 1, so during a replay this outcome does not throw.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (TimeoutException e)
            {
                // A timeout is reported the same way as a communication failure: return 0, with
                // the message in p_txtError.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
        }
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objs;
            // DBNull is sent as { "" }. Any other value must already be an object[], or the cast
            // below throws outside the try block.
            if (pDataIN is DBNull)
            {
                objs = new object[1];
                objs[0] = "";
            }
            else
            {
                objs = (object[])pDataIN;
            }
            try
            {
                object[] pDataOUT2;
                int result = this.com.Generic(objs, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Generic does not reconnect. A communication failure is reported with the
                // inactivity notice, the same way as a timeout.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }
        public DateTime BuscarFechaServidor()
        {
            try
            {
                // BuscarFechaServidor and the methods after it up to AsignaEmpresa never
                // reconnect. They wrap every failure, separating the type name from the text with
                // two spaces.
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                // The program code is passed to the channel unchanged, including a null value.
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast sits inside the try block, so a non-array argument becomes a
                // COMException that starts with System.InvalidCastException.
                object[] arrPrograma = (object[])pArrPrograma;
                object[] pData2;
                this.com.BuscarPathProgramaArreglo(arrPrograma, pStParams, pStTipUsua, pStCodUsua, out pData2);
                // The out array is boxed into pDataOUT. On any exception pDataOUT is left
                // unassigned for the caller, because a COMException is thrown instead.
                pDataOUT = pData2;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The cast sits inside the try block, so a non-array argument is reported with the
                // type name and two spaces, like other unexpected errors.
                object[] pData = (object[])pDataIN;
                return this.com.GenerarRMT(pData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                // No result comes back from this operation. Only exceptions tell the caller that
                // it failed.
                this.com.AsignaEmpresa(pData);
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pData = (object[])pDataIN;
                object[] pData2;

                // The result and pStError come straight from the server. This method does not
                // interpret them.
                int result = this.com.EjecutarSQL(pData, out pData2, out pStError);
                pDataOUT = pData2;
                return result;
            }
            catch (FaultException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.Message);
            }
            catch (CommunicationException)
            {
                this.InicializaServer();
                // The input is cast again here, because pData from the try block is out of scope
                // in this handler. The statement is then sent once more on the rebuilt channel.
                object[] pData = (object[])pDataIN;
                object[] pData2;
                var result = this.com.EjecutarSQL(pData, out pData2, out pStError);
                pDataOUT = pData2;
                return result;
            }
            catch (TimeoutException e)
            {
                // The server may have executed the statement already, so it is not sent again.
                this.InicializaServer();
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        /// <summary>
        /// Rebuilds the channel and replays the last login. It uses the values from the last
        /// Set_Appserver and ProgramLogin calls, so both must have run at least once before any
        /// retry path is reached. The rebuilt channel replaces the old one in com, and Set_Appserver
        /// aborts the old one.
        /// </summary>
        private void InicializaServer()
        {
            // Reuses the stored host and port, which aborts the current channel and creates a new
            // one in com.
            Set_Appserver(g_host, g_port);
            // Calls the public ProgramLogin with the stored input, so its own handling applies
            // during the replay. A result of 1 is treated as a rejected login and raised with the
            // server's error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }
        /// <summary>
        /// valueA is the server's host and valueB its TCP port. Both are stored before building the
        /// channel so that InicializaServer can rebuild the same endpoint after a dropped connection.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_host = valueA;
            g_port = valueB;
            // The new wrapper is built before the old channel is touched. If construction throws,
            // com still holds the previous channel.
            ServiceWrapper<IKBiResodWCF> sw = new ServiceWrapper<IKBiResodWCF>(valueA, valueB);
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            com = sw.Channel;
        }

        /// <summary>
        /// Takes the signature of a channel Faulted event handler.
        /// </summary>
        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            if (this.com != null)
            {
                // Calling Close on a faulted channel throws, so a faulted channel is aborted
                // instead. Any other state is closed normally.
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
    }
    /// <summary>
    /// COM-visible interface that lists the non-Midas operations KBiResod offers. Its members are
    /// implemented by the class methods of the same names.
    /// </summary>
    [ComVisible(true), Guid("5142207E-8412-49E6-8B32-44120B2EEC15")]
    public interface IKBiResod
    {
        /// <summary>
        /// valueA and valueB are the host and port used to build the channel, and they must be set
        /// before any other member is called.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// A successful call here records the input that later reconnects replay.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// The returned integer and pStError are passed through from the server unchanged.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
