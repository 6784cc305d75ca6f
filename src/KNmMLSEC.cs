/*
 * Exposes a session-based WCF service to COM clients: each service method turns COM variants into
 * object arrays, forwards the call over the one channel held in com, and converts failures into
 * COMException. Set_Appserver must run first to build that channel, and ProgramLogin next, because
 * its input is saved and replayed by InicializaServer whenever a call is retried. A FaultException
 * carries the server's own error and is never retried. On a CommunicationException,
 * AS_ApplyUpdates, AS_GetRecords, AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest
 * and EjecutarSQL reconnect, log in again and repeat the call once, while the other methods only
 * report it. Timeouts are reported with the inactivity text in Message, except in AS_GetRecords,
 * which retries them, and ProgramLogin, which returns 0.
 */
using System;
using System.ServiceModel;
using KNmMLSECBD.ServiceReference;
using KactusDiscovery;
using System.Runtime.InteropServices;

namespace KNmMLSECBD
{
    [ComVisibleAttribute(true), ClassInterfaceAttribute(ClassInterfaceType.AutoDual), GuidAttribute("292ED5F6-F1B9-4ED9-A16B-C5E15DD6045C"), ProgIdAttribute("KNmMLSECBD.KNmMLSEC")]   
    public class KNmMLSEC: IKNmMLSEC, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel every forwarding call uses. It is null until Set_Appserver runs, so any
        /// earlier service call fails inside its try and comes back as a COMException.
        /// </summary>
        IKNmMLSECWCF com;
        /// <summary>
        /// Login input stored by ProgramLogin and replayed by InicializaServer after a reconnect.
        /// </summary>
        Object g_data_in;
        /// <summary>
        /// Receives the output of the replayed login; only InicializaServer writes it.
        /// </summary>
        Object g_data_out;
        /// <summary>
        /// Error text from the replayed login, used as the COMException message when that login
        /// returns 1.
        /// </summary>
        String g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, reused when InicializaServer rebuilds
        /// the channel.
        /// </summary>
        String g_Servidor;
        String g_Puerto;
        /// <summary>
        /// Inactivity notice appended after the exception type name when a timeout, or in several
        /// methods a communication failure, is reported without a retry.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente"; //MaxIdle

        /// <summary>
        /// COM activation through the ProgId needs this public parameterless constructor. It opens
        /// no channel, so Set_Appserver must follow.
        /// </summary>
        public KNmMLSEC()
        {
        }


        /// <summary>
        /// On a communication failure the channel is rebuilt, the user logged in again and the call
        /// retried once; a failure in the retry is not caught here. A timeout is only reported, as
        /// the delta may already have been applied.
        /// </summary>
        public Object AS_ApplyUpdates(String ProviderName, object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref object OwnerData)
        {
            try
            {
                Object val;
                val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null)
                {
                    // A null result becomes DBNull.Value, which COM interop marshals as a Null
                    // variant instead of Empty.
                    val = DBNull.Value;
                }
                return val;
            }
            catch (FaultException Er)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of the next one. If it were moved below, server-side faults would trigger
                // a reconnect and retry.
                throw  new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                Object val;
                val = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (val == null)
                {
                    val = DBNull.Value;
                }
                return val;
            }
            catch (TimeoutException tex)
            {
                throw new System.Runtime.InteropServices.COMException(tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object Params, ref Object OwnerData)
        {
            Object[] arrEnv;
            Object ret;

            // The service gets an empty string rather than null when no command is given.
            if (CommandText == null)
            {
                CommandText = "";
            }
            // A DBNull parameter set is sent as a one-element array holding an empty string. An
            // array passes through as it is, and any other single value is wrapped, so Params = 5
            // goes out as {5}.
            if (Params is DBNull)
            {
                Params = "";
            }
            if (Params is Object[])
            {
                arrEnv = (Object[])Params;
            }
            else
            {
                arrEnv=new Object[1];
                arrEnv[0] = Params;
            }
            
            try
            {
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrEnv, ref OwnerData);
                // After each successful call the caller's Params is replaced by an empty string;
                // the array the service hands back through arrEnv is not copied into it.
                Params = "";
                return ret;
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                // The retry runs inside the catch clause, so a second failure escapes without
                // conversion to COMException. InicializaServer itself throws a COMException if the
                // repeated login returns 1.
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrEnv, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (TimeoutException)
            {
                // Unlike the other forwarding methods, a timeout here also reconnects and repeats
                // the read, with the same unconverted failure if the retry fails.
                InicializaServer();
                ret = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref arrEnv, ref OwnerData);
                Params = "";
                return ret;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_DataRequest(String ProviderName, Object Data)
        {
            Object[] arrEnv;
            
            // A DBNull argument becomes {""}. Anything else must already be an object array, and
            // because this cast runs before the try, a mismatch reaches the COM caller as an
            // unconverted InvalidCastException.
            if (!(Data is DBNull))
            {
                arrEnv = (Object[])Data;
            }
            else
            {
                arrEnv = new Object[1];
                arrEnv[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, arrEnv);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrEnv);
            }
            catch (TimeoutException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                // Same single reconnect and retry as AS_DataRequest; a failure in the retried call
                // is not converted.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_GetParams(String ProviderName, ref Object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                // One reconnect and retry; OwnerData is passed by ref again, so the retry sees
                // whatever value the failed attempt left in it.
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

        public void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                // A communication failure is not retried here; only its message is passed on.
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }
 		public int ProgramLogin(object p_data_in,out object p_data_out, out string p_txtError)
        {
            try
            {
                // The input is stored before the call, so InicializaServer can replay this login
                // after a reconnect even when this attempt fails.
                g_data_in = p_data_in;
                int ret;
                // p_data_in must be an object array. Any other type fails this cast and is
                // reported by the last clause with only the exception's message, without its type
                // name.
                Object[] arrEnv = (Object[])p_data_in;
                Object[] arrEnv2;

                ret = com.ProgramLogin(arrEnv, out arrEnv2, out p_txtError);
                p_data_out = arrEnv2;
                return ret;
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                // Communication failures and timeouts are returned, not thrown: the result is 0,
                // p_data_out is the integer 0 and p_txtError holds the exception message.
                p_data_out = 0;
                p_txtError = Er.Message;
                return 0;
            }
            catch (TimeoutException Tex)
            {
                p_data_out = 0;
                p_txtError = Tex.Message;
                return 0;
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the channel from the saved server and port, then logs in again with the saved
        /// input. A login result of 1 is raised as a COMException carrying the returned error text.
        /// Because ProgramLogin returns 0 on communication failures and timeouts, those cases do
        /// not raise here, and the caller goes on to its retry.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(String valueA, String valueB)
        {
            // These fields are stored before the channel is built. If the ServiceWrapper
            // constructor throws, they already hold the new values while com still holds the
            // previous channel, which is then left open.
            g_Servidor = valueA;
            g_Puerto = valueB;
            
            // Aborts the previous channel once its replacement exists.
            IKNmMLSECWCF anterior = com;
            com = new ServiceWrapper<IKNmMLSECWCF>(valueA, valueB).Channel;
            if (anterior != null)
            {
                ((IClientChannel)anterior).Abort();
            }
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
 
        }

        public void Dispose()
        {
            if (com != null)
            {
                // Calling Close on a faulted WCF channel throws, so a faulted channel is aborted
                // instead, and any other state gets an orderly Close.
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
     
        public int Generic( object  pDataIN, out Object pDataOUT)
        {
            Object[] arrEnv;
            // Same DBNull-to-{""} rule as AS_DataRequest. The cast on the other branch also sits
            // outside the try.
            if (pDataIN is DBNull)
            {
                arrEnv = new Object[1];
                arrEnv[0] = "";
            }
            else
            {
                arrEnv = (Object[])pDataIN;
            }

            try
            {
                int pintpos;
                Object[] pDataOUT2;
                pintpos = com.Generic(arrEnv, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return pintpos;
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                // Communication failures are not retried here and are reported with the inactivity
                // text, the same way a timeout is.
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + Message);
            }
            catch (TimeoutException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + Ex.Message);
            }
        }

    	public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                // In this and the following methods, the message puts two spaces between the type
                // name and the text, and communication failures are reported, not retried.
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void ActualizarSalidas(String pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT)
        {
            try
            {
                // The cast sits inside the try, so a non-array argument comes back as a
                // COMException whose text starts with System.InvalidCastException.
                Object[] arrEnv = (Object[])pArrPrograma;
                Object[] arrEnv2;
                com.BuscarPathProgramaArreglo(arrEnv, pStParams, pStTipUsua, pStCodUsua, out arrEnv2);
                pDataOUT = arrEnv2;
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Same in-try cast as BuscarPathProgramaArreglo; the service's integer result is
                // returned unchanged.
                Object[] arrEnv = (Object[])pDataIN;
                return com.GenerarRMT(arrEnv);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // As in GenerarRMT, the input must be an object array; the operation returns
                // nothing.
                Object[] arrEnv = (Object[])pDataIN;
                com.AsignaEmpresa(arrEnv);
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }

        /// <summary>
        /// A communication failure reconnects, logs in again and repeats the statement once; a
        /// timeout is only reported, as the statement may already have run.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                // A non-array input fails here and is reported with its type name by the last
                // clause.
                Object[] arrEnv = (Object[])pDataIN;
                Object[] arrEnv2;
                int intpos;

                intpos = com.EjecutarSQL(arrEnv, out arrEnv2, out pStError);
                pDataOUT = arrEnv2;
                return intpos;
            }
            catch (FaultException Er)
            {
                throw new System.Runtime.InteropServices.COMException(Er.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // The retry casts pDataIN again because the try block's locals are out of scope in
                // this clause. The retried call sets pStError and pDataOUT.
                Object[] arrEnv = (Object[])pDataIN;
                Object[] arrEnv2;
                int intpos;

                intpos = com.EjecutarSQL(arrEnv, out arrEnv2, out pStError);
                pDataOUT = arrEnv2;
                return intpos;
            }
            catch (TimeoutException Tex)
            {
                throw new System.Runtime.InteropServices.COMException(Tex.GetType().FullName + "  " + Message);
            }
            catch (Exception Ex)
            {
                throw new System.Runtime.InteropServices.COMException(Ex.GetType().FullName + "  " + Ex.Message);
            }
        }
    }
}
