using KBiResodBD;
using Xunit;

namespace KBiResodBD.Tests
{
    public class SinServidorTests
    {
        [Fact]
        public void LlamadaAntesDeSetAppserverLlegaComoCOMException()
        {
            KBiResod kb = new KBiResod();
            System.Runtime.InteropServices.COMException e = Assert.Throws<System.Runtime.InteropServices.COMException>(() => ((Midas.IAppServer)kb).AS_GetProviderNames());
            Assert.Contains("NullReferenceException", e.Message);
        }
    }
}
