/*
 * Logs in to the application server named by args[0] (host) and args[1] (port) as the user in
 * args[2], then prints what KBePacob returns for several calls. Fewer than three arguments makes
 * this throw IndexOutOfRangeException. ProgramLogin and AsignaEmpresa run before EjecutarSQL
 * because, as the tests show, EjecutarSQL answers with the session's user and company.
 */
using KBePacobBD;
using System;
using System.Text;

namespace Example
{
    /// <summary>
    /// Arguments: host, port, user. Calls the library as a COM caller would and prints each result.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Disposing kbe closes its channel to the server, as the tests check.
            using (KBePacob kbe = new KBePacob())
            {
                kbe.Set_Appserver(args[0], args[1]);
                object dataOut;
                string error;
                int codigo = kbe.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + string.Join(",", (object[])dataOut) + " " + error);
                kbe.AsignaEmpresa(new object[] { "01" });
                int cuenta = kbe.Generic(new object[] { "hola", 1 }, out dataOut);
                Console.WriteLine("Generic: " + cuenta + " " + string.Join(",", (object[])dataOut));
                codigo = kbe.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + string.Join(",", (object[])dataOut) + " " + error);
                int recsOut;
                // DBNull.Value means no parameters: the tests show KBePacob sends it as an empty
                // list and hands back an empty string in parametros.
                object parametros = DBNull.Value, ownerData = null;
                byte[] paquete = (byte[])kbe.AS_GetRecords("dspEmpleados", -1, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + recsOut + " " + Encoding.UTF8.GetString(paquete));
                Console.WriteLine("BuscarFechaServidor: " + kbe.BuscarFechaServidor());
            }
        }
    }
}
