// Stand-in for the application server: answers the IKNmMLSECWCF contract from what it receives and from its session, with no database behind it.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KNmMLSECBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmMLSECWCF
    {
        /// <summary>
        /// Providers of the Midas calls, name to bytes, shared by all sessions.
        /// </summary>
        static Dictionary<String, byte[]> g_proveedores = new Dictionary<String, byte[]>();
        String g_usuario;
        Object g_empresa;

        public static ServiceHost Abrir(String pStPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorAplicacion));
            host.AddServiceEndpoint(typeof(IKNmMLSECWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pStPuerto + "/IKNmMLSECWCF");
            host.Open();
            return host;
        }

        static void Main(String[] args)
        {
            Console.WriteLine("Listening at " + Abrir(args[0]).Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        static byte[] Proveedor(String ProviderName)
        {
            byte[] datos;
            if (!g_proveedores.TryGetValue(ProviderName, out datos))
            {
                throw new FaultException("Provider not found: " + ProviderName);
            }
            return datos;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (g_proveedores)
            {
                byte[] previos;
                byte[] nuevos = (byte[])Delta;
                if (!g_proveedores.TryGetValue(ProviderName, out previos))
                {
                    previos = new byte[0];
                }
                byte[] datos = new byte[previos.Length + nuevos.Length];
                previos.CopyTo(datos, 0);
                nuevos.CopyTo(datos, previos.Length);
                g_proveedores[ProviderName] = datos;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (g_proveedores)
            {
                byte[] datos = Proveedor(ProviderName);
                RecsOut = datos.Length;
                Params = null;
                return datos;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            lock (g_proveedores)
            {
                return String.Join(",", g_proveedores.Keys);
            }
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
            lock (g_proveedores)
            {
                Proveedor(ProviderName);
                g_proveedores[ProviderName] = Encoding.UTF8.GetBytes(CommandText);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length < 2 || String.IsNullOrEmpty(pDataIN[0] as String) || String.IsNullOrEmpty(pDataIN[1] as String))
            {
                pDataOUT = new object[0];
                pStError = "Login refused: user and password are required";
                return 1;
            }
            g_usuario = (String)pDataIN[0];
            pDataOUT = new object[] { g_usuario };
            pStError = "";
            return 0;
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
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + ".exe";
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            g_empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            String sentencia = pDataIN[0] as String;
            if (String.IsNullOrEmpty(sentencia))
            {
                pDataOUT = new object[0];
                pStError = "The statement is empty";
                return -1;
            }
            pDataOUT = new object[] { sentencia, g_usuario, g_empresa };
            pStError = "";
            return 0;
        }
    }
}
