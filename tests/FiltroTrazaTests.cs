#nullable enable
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace Dalrazo.Trazas.Tests
{
    public class FiltroTrazaTests : PruebaDeTrazas
    {
        [Theory]
        [InlineData("abc", "a%", true)]
        [InlineData("abc", "%c", true)]
        [InlineData("abc", "a%c", true)]
        [InlineData("abd", "a%c", false)]
        [InlineData("abc", "a_c", true)]
        [InlineData("ABC", "a_c", true)]
        [InlineData("aab", "%ab", true)]
        [InlineData("ab", "abc", false)]
        [InlineData("ab", "ab_", false)]
        [InlineData("", "_", false)]
        [InlineData("abc", "%_", true)]
        [InlineData("xabc", "%_bc", true)]
        [InlineData("cualquiera", "", true)]
        public void PasaSoloLoQueCoincideComoLike(string p_texto, string p_patron, bool p_pasa)
        {
            var l_escritor = new StringWriter();
            new FiltroTraza(p_patron, new TextWriterTraceListener(l_escritor)).WriteLine(p_texto);

            Assert.Equal(p_pasa, l_escritor.ToString().Length > 0);
        }

        [Fact]
        public void IniciarConFiltroSoloGuardaLoQueCoincide()
        {
            Traza.Iniciar(rutaRaiz, "t.log", "%error%", 7);
            Trace.WriteLine("todo bien");
            Trace.WriteLine("ERROR grave");
            Trace.WriteLine("nada");
            Trace.WriteLine("otro error");

            Assert.Equal(new[] { "ERROR grave", "otro error" }, LineasDeHoy("t.log").Select(SinHora));
        }
    }
}
