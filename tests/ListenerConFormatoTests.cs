#nullable enable
using System.Diagnostics;
using Xunit;

namespace Dalrazo.Trazas.Tests
{
    public class ListenerConFormatoTests : PruebaDeTrazas
    {
        [Fact]
        public void CadaTextoSaleUnaVezYCadaLineaEmpiezaConSuHora()
        {
            Traza.Iniciar(rutaRaiz, "t.log", null, 7);
            Trace.WriteLine("uno");
            Trace.Write("dos");
            Trace.WriteLine("tres");
            Trace.TraceError("boom");
            Trace.WriteLine("cuatro\ncinco");
            Trace.WriteLine((string?)null);

            string[] l_lineas = LineasDeHoy("t.log");
            Assert.Equal(6, l_lineas.Length);
            Assert.Equal("uno", SinHora(l_lineas[0]));
            Assert.Equal("dostres", SinHora(l_lineas[1]));
            Assert.EndsWith(" Error: 0 : boom", SinHora(l_lineas[2]));
            Assert.Equal("cuatro", SinHora(l_lineas[3]));
            Assert.Equal("cinco", SinHora(l_lineas[4]));
            Assert.Equal("", SinHora(l_lineas[5]));
        }
    }
}
