#nullable enable
using System.Diagnostics;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Inyecciones.Configuraciones;
using Dalrazo.Trazas.Configuraciones;
using Xunit;

namespace Dalrazo.Trazas.Tests
{
    public class ConfiguracionDeTrazasTests : PruebaDeTrazas
    {
        private WebApplication CreaAplicacion()
        {
            var l_constructor = WebApplication.CreateBuilder();
            l_constructor.Services.Configure<OpcionesDeTrazas>(p_opciones =>
            {
                p_opciones.RutaRaiz = rutaRaiz;
                p_opciones.NombreFichero = "web.log";
                p_opciones.MaxDias = 7;
            });
            return l_constructor.Build();
        }

        [Fact]
        public void UsaTrazaEnElFicheroDelDia()
        {
            using var l_aplicacion = CreaAplicacion();
            var l_proveedor = new ProveedorDeOpcionesDeConfiguracion();
            l_proveedor.Trazas().Usa();
            Assert.Same(l_proveedor.Trazas(), l_proveedor.Trazas());

            l_aplicacion.ConfiguraTrazas(l_proveedor);
            Trace.WriteLine("desde la web");

            Assert.Equal("desde la web", SinHora(Assert.Single(LineasDeHoy("web.log"))));
        }

        [Fact]
        public void QuitaDejaLasTrazasApagadas()
        {
            using var l_aplicacion = CreaAplicacion();
            var l_proveedor = new ProveedorDeOpcionesDeConfiguracion();
            l_proveedor.Trazas().Usa();
            l_proveedor.Trazas().Quita();

            l_aplicacion.ConfiguraTrazas(l_proveedor);
            Trace.WriteLine("nada");

            Assert.Equal(0, ListenersAnadidos);
            Assert.False(Directory.Exists(rutaRaiz));
        }
    }
}
