// Example MIDAS client: plays the part of the COM host that loads KBiResod, with no COM.
// Arguments: host port user password provider record...
using System;
using System.Linq;
using KBiResodBD;

namespace ClienteMidas
{
    /// <summary>
    /// Every call in Main goes to the same KBiResod object, through IKBiResod for the host calls
    /// and through Midas.IAppServer for the provider calls.
    /// </summary>
    public static class Programa
    {
        /// <summary>
        /// An object[] is printed as a bare "name: " line followed by one element a line, each
        /// indented two spaces; any other value goes on the same line through Convert.ToString.
        /// </summary>
        private static void Mostrar(string nombre, object valor)
        {
            object[] arreglo = valor as object[];
            Console.WriteLine(nombre + ": " + (arreglo == null ? Convert.ToString(valor) : ""));
            if (arreglo != null)
                foreach (object item in arreglo)
                    Console.WriteLine("  " + item);
        }

        public static void Main(string[] args)
        {
            KBiResod kb = new KBiResod();
            IKBiResod host = kb;
            Midas.IAppServer app = kb;
            try
            {
                host.Set_Appserver(args[0], args[1]);
                object salida;
                string error;
                // A return of 1 ends the run with the server's message, and the finally block
                // still disposes kb.
                if (host.ProgramLogin(new object[] { args[2], args[3], "EJEMPLO" }, out salida, out error) == 1)
                {
                    Console.WriteLine("Login rechazado: " + error);
                    return;
                }
                Mostrar("ProgramLogin", salida);

                string proveedor = args[4];
                int errores, registros;
                object owner = null;
                // DBNull.Value as Params asks AS_GetRecords for every record, with no filter;
                // Count -1 below likewise takes all of them.
                object pars = DBNull.Value;
                // The records given after the provider name are sent as one delta, one record a
                // line.
                Mostrar("AS_ApplyUpdates", app.AS_ApplyUpdates(proveedor, string.Join("\n", args.Skip(5)), 0, out errores, ref owner));
                Mostrar("AS_GetProviderNames", app.AS_GetProviderNames());
                Mostrar("AS_GetRecords", app.AS_GetRecords(proveedor, -1, out registros, 0, null, ref pars, ref owner));
                Mostrar("AS_GetParams", app.AS_GetParams(proveedor, ref owner));
                Mostrar("AS_RowRequest", app.AS_RowRequest(proveedor, 0, 0, ref owner));
                // registros, the count that AS_GetRecords just returned, is sent here and again to
                // Generic.
                Mostrar("AS_DataRequest", app.AS_DataRequest(proveedor, new object[] { proveedor, registros }));
                app.AS_Execute(proveedor, "REVISADO", ref pars, ref owner);
                Mostrar("AS_Execute", pars);

                Mostrar("BuscarFechaServidor", host.BuscarFechaServidor());
                host.AsignaEmpresa(new object[] { "EMPRESA1" });
                Mostrar("Generic", host.Generic(new object[] { proveedor, registros }, out salida));
                Mostrar("  pDataOUT", salida);
                host.ActualizarSalidas("EJEMPLO");
                // AS_Execute overwrote pars, so it is set again, now as a filter that picks the
                // SALIDAS entries containing EJEMPLO, like the one ActualizarSalidas just wrote.
                pars = "EJEMPLO";
                Mostrar("ActualizarSalidas", app.AS_GetRecords("SALIDAS", -1, out registros, 0, null, ref pars, ref owner));
                host.BuscarPathProgramaArreglo(new object[] { "EJEMPLO" }, "programas", "U", args[2], out salida);
                Mostrar("BuscarPathProgramaArreglo", salida);
                Mostrar("GenerarRMT", host.GenerarRMT(new object[] { proveedor }));
                Mostrar("EjecutarSQL", host.EjecutarSQL(new object[] { "SELECT * FROM " + proveedor }, out salida, out error));
                Mostrar("  pDataOUT", salida);
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // Only COMException is caught; other exceptions, such as the one from too few
                // arguments, propagate after the finally block.
                Console.WriteLine("COMException: " + e.Message);
            }
            finally
            {
                // Runs on every path out of try, including the early return after a refused login.
                kb.Dispose();
            }
        }
    }
}
