using System;
using Xunit;

namespace KBiResodBD.Tests
{
    /// <summary>The rules the jobs rest on: reconnecting, reporting failures, marshalling.</summary>
    public class ReglasTests
    {
        [Fact]
        public void LlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            KBiResod kb = new KBiResod();
            System.Runtime.InteropServices.COMException e = Assert.Throws<System.Runtime.InteropServices.COMException>(() => ((Midas.IAppServer)kb).AS_GetProviderNames());
            Assert.Contains("NullReferenceException", e.Message);
        }

        [Fact]
        public void UnaSesionCaidaSeReconectaConElLoginRepetido()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("RECONEXION", "r1");
                // The provider store is static in the stub, so r1 survives the restart, but the
                // new per-session instance has no user until ProgramLogin runs; the record coming
                // back therefore shows that KBiResod logged in again on the same port.
                s.Host.Close();
                s.Host = ServidorAplicacion.ServidorKBiResod.Abrir(s.Puerto);
                int recsOut;
                object pars = DBNull.Value;
                object owner = null;
                Assert.Equal("r1", s.App.AS_GetRecords("RECONEXION", -1, out recsOut, 0, null, ref pars, ref owner));
            }
        }

        [Fact]
        public void LosFallosLleganAlLlamador()
        {
            using (Sesion s = new Sesion())
            {
                object salida;
                string error;
                // An empty password makes the stub return 1, with its message in error.
                Assert.Equal(1, s.Login("ana", "", out salida, out error));
                Assert.Equal("Usuario o clave vacíos", error);
                s.Login("ana", "clave", out salida, out error);

                int recsOut;
                object pars = DBNull.Value;
                object owner = null;
                // The fault text from the stub arrives unchanged as the COMException message.
                System.Runtime.InteropServices.COMException falta = Assert.Throws<System.Runtime.InteropServices.COMException>(() => s.App.AS_GetRecords("NO_EXISTE", -1, out recsOut, 0, null, ref pars, ref owner));
                Assert.Equal("Proveedor desconocido: NO_EXISTE", falta.Message);

                s.Host.Close();
                // With the host closed, ProgramLogin still returns 0, sets salida to the int 0 and
                // puts the failure into error, while Generic throws a COMException.
                Assert.Equal(0, s.Login("ana", "clave", out salida, out error));
                Assert.Equal(0, salida);
                Assert.NotEmpty(error);
                object pDataOUT;
                Assert.Throws<System.Runtime.InteropServices.COMException>(() => s.Kb.Generic(new object[] { "g" }, out pDataOUT));
            }
        }

        [Fact]
        public void ParamsDeAS_GetRecordsFiltraYVuelveVacio()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                s.Aplicar("FILTRO", "1;Ana\n2;Luis");
                int recsOut;
                object owner = null;
                object pars = "Luis";
                // A filter in Params keeps the records that contain it, and KBiResod hands Params
                // back as an empty string; DBNull.Value keeps all of them.
                Assert.Equal("2;Luis", s.App.AS_GetRecords("FILTRO", -1, out recsOut, 0, null, ref pars, ref owner));
                Assert.Equal("", pars);
                pars = DBNull.Value;
                Assert.Equal("1;Ana\n2;Luis", s.App.AS_GetRecords("FILTRO", -1, out recsOut, 0, null, ref pars, ref owner));
            }
        }

        [Fact]
        public void ArgumentosQueNoSonArreglos()
        {
            using (Sesion s = Sesion.ConLogin())
            {
                object pDataOUT;
                // DBNull.Value is taken as a one-element array holding an empty string, so Generic
                // returns 1; a plain string instead throws InvalidCastException unwrapped, while
                // BuscarPathProgramaArreglo reports the same cast error inside a COMException.
                Assert.Equal(1, s.Kb.Generic(DBNull.Value, out pDataOUT));
                Assert.Equal(new object[] { "" }, (object[])pDataOUT);
                Assert.Throws<InvalidCastException>(() => s.Kb.Generic("g", out pDataOUT));
                System.Runtime.InteropServices.COMException e = Assert.Throws<System.Runtime.InteropServices.COMException>(() => s.Kb.BuscarPathProgramaArreglo("P1", "/programas", "A", "ana", out pDataOUT));
                Assert.Contains("InvalidCastException", e.Message);
            }
        }
    }
}
