// Stand-in for the application server: hosts the project's IKBiResodWCF contract over net.tcp so
// that KBiResod can be run without the real server. It keeps providers as in-memory lists of
// records and answers only from what it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KBiResodBD.ServiceReference;

namespace ServidorAplicacion
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKBiResod : IKBiResodWCF
    {
        private static readonly Dictionary<string, List<string>> proveedores = new Dictionary<string, List<string>>();

        private string usuario;
        private string empresa;

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("Servidor en net.tcp://127.0.0.1:" + puerto + "/IKBiResodWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKBiResod));
            host.AddServiceEndpoint(typeof(IKBiResodWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/IKBiResodWCF");
            host.Open();
            return host;
        }

        private void ExigirLogin()
        {
            if (this.usuario == null)
                throw new FaultException("La sesión no ha iniciado sesión con ProgramLogin");
        }

        private List<string> Registros(string ProviderName, bool crear)
        {
            this.ExigirLogin();
            List<string> registros;
            if (!proveedores.TryGetValue(ProviderName, out registros))
            {
                if (!crear)
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                registros = new List<string>();
                proveedores[ProviderName] = registros;
            }
            return registros;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = Convert.ToString(pDataIN[0]);
            if (user == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave vacíos";
                return 1;
            }
            this.usuario = user;
            pDataOUT = new object[] { user, pDataIN[2] };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (proveedores)
            {
                this.Registros(ProviderName, true).AddRange(Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filtro = Params.Length > 0 ? Convert.ToString(Params[0]) : "";
            lock (proveedores)
            {
                IEnumerable<string> registros = this.Registros(ProviderName, false).Where(r => r.Contains(filtro));
                if (Count >= 0)
                    registros = registros.Take(Count);
                string[] salida = registros.ToArray();
                RecsOut = salida.Length;
                return string.Join("\n", salida);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            this.ExigirLogin();
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            this.ExigirLogin();
            lock (proveedores)
            {
                return string.Join(",", proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (proveedores)
            {
                return this.Registros(ProviderName, false).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            lock (proveedores)
            {
                return this.Registros(ProviderName, false)[Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (proveedores)
            {
                List<string> registros = this.Registros(ProviderName, true);
                registros.Add(CommandText);
                Params = registros.Count;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            this.ExigirLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            this.ExigirLogin();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            lock (proveedores)
            {
                this.Registros("SALIDAS", true).Add(pStCodProg + ";" + this.usuario);
            }
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            this.ExigirLogin();
            pDataOUT = pArrPrograma.Select(codigo => (object)Path.Combine(pStParams, Convert.ToString(codigo))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            this.ExigirLogin();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            this.ExigirLogin();
            this.empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            this.ExigirLogin();
            pDataOUT = new object[] { this.empresa, pDataIN[0] };
            pStError = "";
            return 0;
        }
    }
}
