/*
 * Hosts AppServer.KBePacobWCF in-process and checks, through KBePacob's public calls, the values
 * and errors a COM caller gets back. The constructor finds a free loopback port, opens the host on
 * it and points kbe at it, and Dispose closes the host. Reiniciar reopens the host on the same
 * port, which drops the server's per-session user and company, so the Reconexion tests can show
 * which calls log in again and retry. Canal reads kbe's channel by reflection so the Dispose test
 * can check its state and force it.
 */
using KBePacobBD;
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using Xunit;

namespace KBePacobBD.Tests
{
    /// <summary>
    /// Each test hosts the application server's stand-in on its own loopback port and drives
    /// KBePacob the way a COM caller does.
    /// </summary>
    public class KBePacobTests : IDisposable
    {
        /// <summary>
        /// The text the Generic call's exception must contain when the server has lost the session
        /// and that call does not log in again.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly string port;
        private ServiceHost host;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own KBePacob, port and
        /// server session.
        /// </summary>
        private readonly KBePacob kbe = new KBePacob();
        private object dataOut;
        private string error;

        public KBePacobTests()
        {
            // Binding to port 0 makes the system pick a free port. The listener is stopped at once
            // so the host can bind that port instead.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            port = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = AppServer.KBePacobWCF.Abrir(port);
            kbe.Set_Appserver("localhost", port);
        }

        public void Dispose()
        {
            host.Close();
        }

        /// <summary>
        /// Closes the host and opens it again on the same port: every session is lost.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = AppServer.KBePacobWCF.Abrir(port);
        }

        private IClientChannel Canal()
        {
            // The private field com holds the channel object, which can be cast to IClientChannel
            // to read its CommunicationState.
            return (IClientChannel)typeof(KBePacob).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kbe);
        }

        #region IKBePacob
        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElErrorDelServidor()
        {
            Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
            // An empty user makes the server return 1 and an error text. KBePacob passes both
            // through unchanged.
            Assert.Equal(1, kbe.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", error);
        }

        [Fact]
        public void Generic_DevuelveElEcoYLaCuenta()
        {
            Assert.Equal(2, kbe.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);
            // KBePacob turns DBNull into the one-element array { "" }. The server echoes it and
            // returns its length, 1.
            Assert.Equal(1, kbe.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // Client and server run in one process with one clock, so a one-minute window is
            // enough.
            Assert.InRange(kbe.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasYGenerarRMT_PasanElFaultComoCOMException()
        {
            kbe.ActualizarSalidas("P01");
            // A FaultException thrown by the server arrives here as a COMException with the same
            // message text.
            COMException ex = Assert.Throws<COMException>(() => kbe.ActualizarSalidas(""));
            Assert.Equal("Codigo de programa vacio", ex.Message);
            Assert.Equal(3, kbe.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaEntradaPorPrograma()
        {
            kbe.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "par", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "P01|par|A|ana", "P02|par|A|ana" }, (object[])dataOut);
        }

        [Fact]
        public void EjecutarSQL_DevuelveUsuarioEmpresaYSQL()
        {
            // EjecutarSQL echoes the session's user and company, so both must be set first on the
            // same session.
            kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            kbe.AsignaEmpresa(new object[] { "01" });
            Assert.Equal(0, kbe.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana", "01", "SELECT 1" }, (object[])dataOut);
            Assert.Equal(1, kbe.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("SQL vacio", error);
        }
        #endregion

        #region IAppServer
        [Fact]
        public void AS_GetRecords_NormalizaCommandTextYParams()
        {
            int recsOut;
            object parametros = 5, ownerData = null;
            // A null CommandText is sent as "", and the scalar 5 is wrapped in a one-element
            // array. The server therefore builds "dspA||5" and RecsOut is 1, the array's length.
            // KBePacob then sets parametros to "".
            byte[] paquete = (byte[])kbe.AS_GetRecords("dspA", -1, out recsOut, 0, null, ref parametros, ref ownerData);
            Assert.Equal("dspA||5", Encoding.UTF8.GetString(paquete));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // DBNull params are sent as an empty array, so nothing follows the last separator.
            paquete = (byte[])kbe.AS_GetRecords("dspA", -1, out recsOut, 0, "SELECT", ref parametros, ref ownerData);
            Assert.Equal("dspA|SELECT|", Encoding.UTF8.GetString(paquete));
            parametros = new object[] { 1, 2 };
            kbe.AS_GetRecords("dspA", -1, out recsOut, 0, "SELECT", ref parametros, ref ownerData);
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullSinErrores()
        {
            int errorCount;
            object ownerData = null;
            // The server returns null, which KBePacob hands back as DBNull.Value. OwnerData
            // carries the delta's length, 3 bytes.
            Assert.Equal(DBNull.Value, kbe.AS_ApplyUpdates("dspA", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal(3, ownerData);
        }

        [Fact]
        public void AS_DataRequestGetParamsRowRequestYGetProviderNames()
        {
            object ownerData = null;
            Assert.Equal("", kbe.AS_DataRequest("dspA", DBNull.Value));
            Assert.Equal("x,y", kbe.AS_DataRequest("dspB", new object[] { "x", "y" }));
            Assert.Equal("Params de dspC", kbe.AS_GetParams("dspC", ref ownerData));
            Assert.Equal("fila", kbe.AS_RowRequest("dspA", "fila", 2, ref ownerData));
            Assert.Equal(2, ownerData);
            // The session records each provider once, in order of first use. dspA is used twice
            // but is listed once.
            Assert.Equal("dspA,dspB,dspC", kbe.AS_GetProviderNames());
        }

        [Fact]
        public void AS_Execute_DevuelveParamsOElFault()
        {
            object parametros = null, ownerData = null;
            // The server copies CommandText into Params, so the ref argument comes back as
            // "UPDATE".
            kbe.AS_Execute("dspA", "UPDATE", ref parametros, ref ownerData);
            Assert.Equal("UPDATE", parametros);
            COMException ex = Assert.Throws<COMException>(() => kbe.AS_Execute("dspA", "", ref parametros, ref ownerData));
            Assert.Equal("CommandText vacio", ex.Message);
        }
        #endregion

        [Fact]
        public void Dispose_CierraElCanalYAbortaUnoFallado()
        {
            IClientChannel canal = Canal();
            kbe.Dispose();
            // Dispose moves the channel to Closed, and a later Set_Appserver creates a new one.
            Assert.Equal(CommunicationState.Closed, canal.State);
            kbe.Set_Appserver("localhost", port);
            canal = Canal();
            // Mono's client channel never faults by itself, so the test faults it.
            object proxy = RemotingServices.GetRealProxy(canal);
            // The public channel is a remoting proxy. The inner CommunicationObject behind it is
            // fetched so its non-public Fault method can be invoked.
            object interno = proxy.GetType().GetField("channel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            typeof(CommunicationObject).GetMethod("Fault", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(interno, null);
            Assert.Equal(CommunicationState.Faulted, canal.State);
            kbe.Dispose();
            // A faulted channel cannot be closed normally. Dispose still leaves it Closed, as
            // Abort does.
            Assert.Equal(CommunicationState.Closed, canal.State);
        }

        #region Reconexion
        [Fact]
        public void Reconexion_ReintentaConElLoginRepetido()
        {
            kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            Reiniciar();
            // The restart lost the session, yet the call succeeds and returns "ana". KBePacob
            // therefore repeated the last ProgramLogin on a new session and retried EjecutarSQL.
            Assert.Equal(0, kbe.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("ana", ((object[])dataOut)[0]);
            Reiniciar();
            int recsOut;
            object parametros = "p", ownerData = null;
            // AS_GetRecords is retried the same way after a second restart.
            byte[] paquete = (byte[])kbe.AS_GetRecords("dspA", -1, out recsOut, 0, "SELECT", ref parametros, ref ownerData);
            Assert.Equal("dspA|SELECT|p", Encoding.UTF8.GetString(paquete));
        }

        [Fact]
        public void Reconexion_LoginRechazadoLanzaCOMException()
        {
            kbe.ProgramLogin(new object[] { "" }, out dataOut, out error);
            Reiniciar();
            // The repeated login fails here because its user was empty. Its error text becomes the
            // COMException message instead of a retry.
            COMException ex = Assert.Throws<COMException>(() => kbe.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
            Assert.Equal("Usuario no valido", ex.Message);
        }

        [Fact]
        public void SinReconexion_LanzaCOMException()
        {
            kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            Reiniciar();
            // Generic and AS_Execute are not retried after a restart. Both throw, and Generic's
            // message contains Inactividad.
            COMException ex = Assert.Throws<COMException>(() => kbe.Generic(new object[] { 1 }, out dataOut));
            Assert.Contains(Inactividad, ex.Message);
            object parametros = null, ownerData = null;
            Assert.Throws<COMException>(() => kbe.AS_Execute("dspA", "UPDATE", ref parametros, ref ownerData));
        }

        [Fact]
        public void ProgramLogin_SinServidorDevuelveCeroYElTextoDelError()
        {
            kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error);
            host.Close();
            // With no server listening, ProgramLogin does not throw. It returns 0, sets dataOut to
            // the integer 0 and puts the failure text in error.
            Assert.Equal(0, kbe.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
            // The host is reopened on the same port, so the fixture is back in its starting state
            // for Dispose.
            host = AppServer.KBePacobWCF.Abrir(port);
        }
        #endregion
    }
}
