using System;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using Xunit;

namespace KBiResodBD.Tests
{
    /// <summary>One test a job, each through KBiResod against the stand-in server.</summary>
    public class TrabajosTests
    {
        [Fact]
        public void SetAppserverAbreLaSesionYDisposeLaCierra()
        {
            // Not in a using block, because Dispose is the step under test; the host is aborted by
            // hand at the end.
            Sesion s = new Sesion();
            object salida;
            string error;
            Assert.Equal(0, s.Login("luis", "x", out salida, out error));
            s.Kb.Dispose();
            object pDataOUT;
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => s.Kb.Generic(new object[] { "a" }, out pDataOUT));
            s.Host.Abort();
        }

        [Fact]
        public void ProgramLogin()
        {
            using (Sesion s = new Sesion())
            {
                object salida;
                string error;
                Assert.Equal(0, s.Login("ana", "clave", out salida, out error));
                // The stub echoes the user and the third input element.
                Assert.Equal(new object[] { "ana", "PRUEBAS" }, (object[])salida);
            }
        }

        [Fact]
        public void AS_GetProviderNames()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("NOMBRES", "x");
                Assert.Contains("NOMBRES", ((string)s.App.AS_GetProviderNames()).Split(','));
            }
        }

        [Fact]
        public void AS_GetRecords()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("REGISTROS", "1;Ana\n2;Luis\n3;Eva");
                int recsOut;
                object pars = DBNull.Value;
                object owner = null;
                // Of three records, Count 2 keeps the first two in stored order, joined with "\n",
                // and RecsOut reports 2.
                Assert.Equal("1;Ana\n2;Luis", s.App.AS_GetRecords("REGISTROS", 2, out recsOut, 0, null, ref pars, ref owner));
                Assert.Equal(2, recsOut);
            }
        }

        [Fact]
        public void AS_ApplyUpdates()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                int errores;
                object owner = null;
                // The stub returns null, which the caller receives as DBNull.Value.
                Assert.Equal(DBNull.Value, s.App.AS_ApplyUpdates("APLICAR", "7;Rosa", 0, out errores, ref owner));
                Assert.Equal(0, errores);
                int recsOut;
                object pars = DBNull.Value;
                Assert.Equal("7;Rosa", s.App.AS_GetRecords("APLICAR", -1, out recsOut, 0, null, ref pars, ref owner));

                // A delta that the server applies after the wait has ended is reported, not sent again.
                ((IContextChannel)typeof(KBiResod).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Kb)).OperationTimeout = TimeSpan.FromSeconds(1);
                // Reflection reaches the private channel field com of KBiResod and the stub's
                // static provider store, the object that the server methods lock.
                object proveedores = typeof(ServidorAplicacion.ServidorKBiResod).GetField("proveedores", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                ManualResetEvent tomado = new ManualResetEvent(false);
                // This thread holds that lock for three seconds, so the server's AS_ApplyUpdates
                // blocks past the one-second timeout; tomado keeps the call below from starting
                // until the lock is really held.
                Thread ocupado = new Thread(() => { lock (proveedores) { tomado.Set(); Thread.Sleep(3000); } });
                ocupado.Start();
                tomado.WaitOne();
                // The client gives up after one second with a COMException, while the server still
                // adds 8;Eva once the lock is freed.
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => s.App.AS_ApplyUpdates("APLICAR", "8;Eva", 0, out errores, ref owner));
                ocupado.Join();
                // 7;Rosa plus 8;Eva gives 2; a resent delta would make it 3.
                Assert.Equal(2, s.App.AS_GetParams("APLICAR", ref owner));
            }
        }

        [Fact]
        public void AS_GetParams()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("PARAMETROS", "a\nb\nc");
                object owner = null;
                // Three lines make three records, and AS_GetParams returns that count.
                Assert.Equal(3, s.App.AS_GetParams("PARAMETROS", ref owner));
            }
        }

        [Fact]
        public void AS_RowRequest()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("FILAS", "cero\nuno");
                object owner = null;
                // Row is a zero-based index in stored order, so 1 gives the second record.
                Assert.Equal("uno", s.App.AS_RowRequest("FILAS", 1, 0, ref owner));
            }
        }

        [Fact]
        public void AS_DataRequest()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                // The stub joins the Data elements with commas.
                Assert.Equal("p,5", s.App.AS_DataRequest("DATOS", new object[] { "p", 5 }));
            }
        }

        [Fact]
        public void AS_Execute()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("EJECUTAR", "previo");
                object pars = null;
                object owner = null;
                s.App.AS_Execute("EJECUTAR", "UPDATE X", ref pars, ref owner);
                // AS_Execute stores the command text as a record and returns the new count through
                // Params: one seeded record plus UPDATE X gives 2.
                Assert.Equal(2, pars);
            }
        }

        [Fact]
        public void Generic()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                object pDataOUT;
                // The stub echoes the array and returns its length.
                Assert.Equal(2, s.Kb.Generic(new object[] { "g", 3 }, out pDataOUT));
                Assert.Equal(new object[] { "g", 3 }, (object[])pDataOUT);
            }
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                // Server and test read the same machine clock, so a minute either way is enough.
                Assert.InRange(s.Kb.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            }
        }

        [Fact]
        public void ActualizarSalidas()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Kb.ActualizarSalidas("NOM001");
                int recsOut;
                object pars = "NOM001";
                object owner = null;
                // The stub stores pStCodProg and the logged-in user as NOM001;ana under SALIDAS,
                // and the filter keeps out entries that other tests wrote there.
                Assert.Equal("NOM001;ana", s.App.AS_GetRecords("SALIDAS", -1, out recsOut, 0, null, ref pars, ref owner));
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                object pDataOUT;
                s.Kb.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "/programas", "A", "ana", out pDataOUT);
                // The stub combines each code with pStParams through Path.Combine, in input order.
                Assert.Equal(new object[] { "/programas/P1", "/programas/P2" }, (object[])pDataOUT);
            }
        }

        [Fact]
        public void GenerarRMT()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                Assert.Equal(3, s.Kb.GenerarRMT(new object[] { "r", "m", "t" }));
            }
        }

        [Fact]
        public void AsignaEmpresa()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Kb.AsignaEmpresa(new object[] { "EMP01" });
                object pDataOUT;
                string error;
                // The stub keeps the AsignaEmpresa value per session and returns it first in
                // EjecutarSQL's output.
                s.Kb.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out error);
                Assert.Equal("EMP01", ((object[])pDataOUT)[0]);
            }
        }

        [Fact]
        public void EjecutarSQL()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                object pDataOUT;
                string error;
                Assert.Equal(0, s.Kb.EjecutarSQL(new object[] { "SELECT NOMBRE FROM EMPLEADOS" }, out pDataOUT, out error));
                // The second output element is the statement itself.
                Assert.Equal("SELECT NOMBRE FROM EMPLEADOS", ((object[])pDataOUT)[1]);
            }
        }
    }
}
