/*
 * Drives KNmMLSEC against a freshly hosted ServidorAplicacion over net.tcp and checks what a COM
 * caller would see: return codes, output arrays, DBNull handling and COMException messages. Every
 * test starts logged in as "ana" by the constructor, and Dispose releases the client and the host
 * afterwards. Some tests close or reopen the host partway through to check how dropped sessions
 * are reported or recovered. Provider names carry the port because the server keeps providers in a
 * static dictionary that outlives each host and each test instance.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using AppServer;
using KNmMLSECBD;
using Xunit;

namespace KNmMLSECBD.Tests
{
    /// <summary>
    /// Each test hosts the stand-in application server on a free loopback port and uses KNmMLSEC
    /// as a COM client does: Set_Appserver, then ProgramLogin.
    /// </summary>
    public class KNmMLSECTests : IDisposable
    {
        /// <summary>
        /// Kept as a field because some tests reopen the host on this same port.
        /// </summary>
        String puerto;
        ServiceHost host;
        KNmMLSEC cliente = new KNmMLSEC();
        Object datosSalida;
        String txtError;

        public KNmMLSECTests()
        {
            // Binding to port 0 makes the system choose a free loopback port, and stopping the
            // listener releases it for the server.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = ServidorAplicacion.Abrir(puerto);
            cliente.Set_Appserver("localhost", puerto);
            Assert.Equal(0, cliente.ProgramLogin(new Object[] { "ana", "secreto" }, out datosSalida, out txtError));
            Assert.Equal(new Object[] { "ana" }, (Object[])datosSalida);
        }

        public void Dispose()
        {
            cliente.Dispose();
            // Abort runs even when a test has already closed or reopened the host.
            host.Abort();
        }

        [Fact]
        public void LoginConPasswordVacioSeRechaza()
        {
            Assert.Equal(1, cliente.ProgramLogin(new Object[] { "ana", "" }, out datosSalida, out txtError));
            Assert.Contains("password", txtError);
        }

        [Fact]
        public void GenericDevuelveLoRecibidoYDBNullVaComoVacio()
        {
            Assert.Equal(2, cliente.Generic(new Object[] { "a", 5 }, out datosSalida));
            Assert.Equal(new Object[] { "a", 5 }, (Object[])datosSalida);
            // The test expects DBNull.Value to reach the server as a one-element array holding an
            // empty string, so the echoed count is 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out datosSalida));
            Assert.Equal(new Object[] { "" }, (Object[])datosSalida);
        }

        [Fact]
        public void BuscarFechaServidorDaLaHoraDelServidor()
        {
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQLRespondeConUsuarioYEmpresaDeLaSesion()
        {
            cliente.AsignaEmpresa(new Object[] { "EMP01" });
            Assert.Equal(0, cliente.EjecutarSQL(new Object[] { "SELECT 1" }, out datosSalida, out txtError));
            Assert.Equal(new Object[] { "SELECT 1", "ana", "EMP01" }, (Object[])datosSalida);
            Assert.Equal(-1, cliente.EjecutarSQL(new Object[] { "" }, out datosSalida, out txtError));
            Assert.Contains("empty", txtError);
        }

        [Fact]
        public void ProgramasYRMT()
        {
            cliente.ActualizarSalidas("NM001");
            cliente.BuscarPathProgramaArreglo(new Object[] { "NM001", "NM002" }, "", "U", "ana", out datosSalida);
            Assert.Equal(new Object[] { "NM001.exe", "NM002.exe" }, (Object[])datosSalida);
            Assert.Equal(3, cliente.GenerarRMT(new Object[] { 1, 2, 3 }));
        }

        [Fact]
        public void ProveedoresMidas()
        {
            Object ownerData = "od";
            Object parametros = new Object[] { "p" };
            int errores;
            int registros;
            String proveedor = "prov" + puerto;

            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates(proveedor, new byte[] { 1, 2 }, 0, out errores, ref ownerData));
            cliente.AS_ApplyUpdates(proveedor, new byte[] { 3 }, 0, out errores, ref ownerData);
            Assert.Equal(0, errores);
            // The second delta is appended to the first, so [1,2] then [3] reads back as [1,2,3],
            // and RecsOut is that byte count, 3.
            Assert.Equal(new byte[] { 1, 2, 3 }, cliente.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal(3, registros);
            Assert.Equal("", parametros);
            Assert.Contains(proveedor, ((String)cliente.AS_GetProviderNames()).Split(','));

            parametros = DBNull.Value;
            // A DBNull params value and a null command text must also be accepted and return the
            // same bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, cliente.AS_GetRecords(proveedor, -1, out registros, 0, null, ref parametros, ref ownerData));
            parametros = "";
            // AS_Execute replaces the provider's stored bytes with the UTF-8 bytes of the command
            // text.
            cliente.AS_Execute(proveedor, "UPDATE x", ref parametros, ref ownerData);
            Assert.Equal(Encoding.UTF8.GetBytes("UPDATE x"), cliente.AS_GetRecords(proveedor, -1, out registros, 0, "", ref parametros, ref ownerData));

            Assert.Equal("od", cliente.AS_GetParams(proveedor, ref ownerData));
            Assert.Equal(7, cliente.AS_RowRequest(proveedor, 7, 0, ref ownerData));
            Assert.Equal(2, cliente.AS_DataRequest(proveedor, new Object[] { 1, 2 }));
            // DBNull data is expected to arrive as a single element, so the count is 1.
            Assert.Equal(1, cliente.AS_DataRequest(proveedor, DBNull.Value));

            COMException error = Assert.Throws<COMException>(() => cliente.AS_Execute("noexiste", "x", ref parametros, ref ownerData));
            Assert.Contains("noexiste", error.Message);
        }

        [Fact]
        public void SinServidorLoginDevuelveElErrorYGenericNoReintenta()
        {
            // A second client logs in before the host closes, so it holds a session that is then
            // lost.
            KNmMLSEC otro = new KNmMLSEC();
            otro.Set_Appserver("localhost", puerto);
            otro.ProgramLogin(new Object[] { "luis", "clave" }, out datosSalida, out txtError);
            host.Close();
            // The test expects the login against the closed host to still return 0, while the
            // error text is not empty.
            Assert.Equal(0, cliente.ProgramLogin(new Object[] { "ana", "secreto" }, out datosSalida, out txtError));
            Assert.NotEmpty(txtError);
            // Generic on the lost session must fail at once with the re-login message instead of
            // trying again.
            COMException error = Assert.Throws<COMException>(() => otro.Generic(new Object[] { "a" }, out datosSalida));
            Assert.EndsWith("por favor ingrese nuevamente", error.Message);
        }

        /// <summary>
        /// Under Mono the first call over a connection whose host has closed ends in a TimeoutException,
        /// which AS_GetRecords retries.
        /// </summary>
        [Fact]
        public void AS_GetRecordsReconectaYEntraDeNuevo()
        {
            Object ownerData = "";
            Object parametros = "";
            int errores;
            int registros;
            // The provider dictionary is static, so this delta survives the host being closed and
            // reopened.
            cliente.AS_ApplyUpdates("rec" + puerto, new byte[] { 4 }, 0, out errores, ref ownerData);
            host.Close();
            host = ServidorAplicacion.Abrir(puerto);
            // The test expects the client to reconnect, log in again and return the stored bytes.
            Assert.Equal(new byte[] { 4 }, cliente.AS_GetRecords("rec" + puerto, -1, out registros, 0, "", ref parametros, ref ownerData));
            Assert.Equal(0, cliente.EjecutarSQL(new Object[] { "SELECT 2" }, out datosSalida, out txtError));
            // After reconnecting, the session has the user again but no company, because
            // AsignaEmpresa was never called on the new session.
            Assert.Equal(new Object[] { "SELECT 2", "ana", null }, (Object[])datosSalida);
        }

        [Fact]
        public void TrasUnTimeoutNiLaSentenciaNiElDeltaSeEnvianOtraVez()
        {
            KNmMLSEC otro = new KNmMLSEC();
            otro.Set_Appserver("localhost", puerto);
            otro.ProgramLogin(new Object[] { "luis", "clave" }, out datosSalida, out txtError);
            host.Close();
            host = ServidorAplicacion.Abrir(puerto);
            // A statement is not sent again after the session is lost; the caller gets the
            // re-login message instead.
            COMException error = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new Object[] { "INSERT 1" }, out datosSalida, out txtError));
            Assert.EndsWith("por favor ingrese nuevamente", error.Message);
            Object ownerData = "";
            int errores;
            // A delta is not resent either; the call is expected to throw.
            Assert.Throws<COMException>(() => otro.AS_ApplyUpdates("prov", new byte[] { 1 }, 0, out errores, ref ownerData));
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            cliente.Dispose();
            // After Dispose, any call is expected to fail with a COMException.
            Assert.Throws<COMException>(() => cliente.BuscarFechaServidor());
        }
    }
}
