/*
 * Extension methods that hook trace setup into an ASP.NET Core application. The options come from
 * a ProveedorDeOpcionesDeConfiguracion, are created on first use, and are then asked to configure
 * the application builder.
 */
#nullable enable
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Trazas.Configuraciones
{
    public static class ConfiguracionDeTrazas
    {
        public static void ConfiguraTrazas(this IApplicationBuilder p_aplicacion, OpcionesDeConfiguracionDeTrazas p_opciones)
        {
            p_opciones.Configura(p_aplicacion);
        }
        public static void ConfiguraTrazas(this IApplicationBuilder p_aplicacion, ProveedorDeOpcionesDeConfiguracion p_opciones)
        {
            ConfiguraTrazas(p_aplicacion, p_opciones.Trazas());
        }

        /// <summary>
        /// When Dame yields null, a fresh options object is stored with Asigna and returned. A
        /// fresh one has no configuration chosen, so applying it does nothing until Usa is called.
        /// </summary>
        public static OpcionesDeConfiguracionDeTrazas Trazas(this ProveedorDeOpcionesDeConfiguracion p_proveedor)
        {
            var opciones = p_proveedor.Dame<OpcionesDeConfiguracionDeTrazas>();
            if (opciones == null)
            {
                opciones = new OpcionesDeConfiguracionDeTrazas();
                p_proveedor.Asigna(opciones);
            }
            return opciones;
        }
    }
}
