/*
 * Each test creates one Sesion and disposes it. ConLogin adds the login that most tests need,
 * Aplicar seeds a provider through AS_ApplyUpdates, and Dispose closes KBiResod before aborting
 * the host.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KBiResodBD;

namespace KBiResodBD.Tests
{
    /// <summary>
    /// Hosts the stand-in server on a free loopback port and connects a KBiResod to it as a caller
    /// does: Set_Appserver, then ProgramLogin.
    /// </summary>
    public sealed class Sesion : IDisposable
    {
        public readonly int Puerto;
        /// <summary>
        /// Not readonly, because a test may close the host and open a new one on Puerto; Dispose
        /// aborts whichever host is current.
        /// </summary>
        public ServiceHost Host;
        public readonly KBiResod Kb = new KBiResod();

        public Sesion()
        {
            // Port 0 makes the system choose a free port, and the listener is stopped at once so
            // that the service host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            this.Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            this.Host = ServidorAplicacion.ServidorKBiResod.Abrir(this.Puerto);
            this.Kb.Set_Appserver("127.0.0.1", this.Puerto.ToString());
        }

        public Midas.IAppServer App
        {
            get { return this.Kb; }
        }

        public int Login(string usuario, string clave, out object salida, out string error)
        {
            return this.Kb.ProgramLogin(new object[] { usuario, clave, "PRUEBAS" }, out salida, out error);
        }

        public static Sesion ConLogin()
        {
            Sesion s = new Sesion();
            object salida;
            string error;
            s.Login("ana", "clave", out salida, out error);
            return s;
        }

        public void Aplicar(string proveedor, string delta)
        {
            int errores;
            object owner = null;
            this.App.AS_ApplyUpdates(proveedor, delta, 0, out errores, ref owner);
        }

        public void Dispose()
        {
            try
            {
                // A CommunicationException from closing KBiResod is ignored so that Host.Abort
                // still runs.
                this.Kb.Dispose();
            }
            catch (CommunicationException)
            {
            }
            this.Host.Abort();
        }
    }
}
