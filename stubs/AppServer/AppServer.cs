// Stand-in for the application server: a small ServiceHost console program that serves the
// contract IKBePacobWCF on loopback. Each answer is computed from the call's input and the
// session's state; it has no database and runs no SQL.
using KBePacobBD.ServiceReference;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Text;
using System.Threading;

namespace AppServer
{
    /// <summary>
    /// One instance per session: it keeps the session's user, company and provider names.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBePacobWCF : IKBePacobWCF
    {
        private string usuario, empresa;
        private readonly List<string> proveedores = new List<string>();

        /// <summary>
        /// Opens the host on net.tcp://localhost:port/.
        /// </summary>
        public static ServiceHost Abrir(string port)
        {
            ServiceHost host = new ServiceHost(typeof(KBePacobWCF));
            host.AddServiceEndpoint(typeof(IKBePacobWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : "8090";
            ServiceHost host = Abrir(port);
            Console.WriteLine("Application server stand-in listening on " + host.Description.Endpoints[0].Address);
            if (Console.ReadLine() == null)
            {
                // Standard input is closed: serve until the process is ended.
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        private void Proveedor(string ProviderName)
        {
            if (!proveedores.Contains(ProviderName))
            {
                proveedores.Add(ProviderName);
            }
        }

        #region IAppServer
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor(ProviderName);
            ErrorCount = 0;
            OwnerData = ((byte[])Delta).Length;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            RecsOut = Params.Length;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + string.Join(",", Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Proveedor(ProviderName);
            return "Params de " + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Proveedor(ProviderName);
            OwnerData = RequestType;
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor(ProviderName);
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("CommandText vacio");
            }
            Params = CommandText;
        }
        #endregion

        #region IKBePacobWCF
        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pDataOUT = new object[] { };
                pStError = "Usuario no valido";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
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
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("Codigo de programa vacio");
            }
            Console.WriteLine("ActualizarSalidas " + pStCodProg + " " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pArrPrograma[i] + "|" + pStParams + "|" + pStTipUsua + "|" + pStCodUsua;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = Convert.ToString(pDataIN[0]);
            if (sql == "")
            {
                pDataOUT = new object[] { };
                pStError = "SQL vacio";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, sql };
            pStError = "";
            return 0;
        }
        #endregion
    }
}
