/*
 * Holds which trace configuration, if any, an application should get. Usa selects the standard
 * one, Quita clears it, and Configura applies the current choice to the application builder; with
 * nothing chosen, Configura does nothing.
 */
#nullable enable
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Trazas.Configuraciones
{
    //Añade o quita la configuración de trazas del pipeline de http
    public class OpcionesDeConfiguracionDeTrazas : IOpcionesDeConfiguracion
    {
        public void Quita()
        {
            this.configuracion = null;
        }

        //Configuración estándar de trazas
        public void Usa()
        {
            this.configuracion = new ConfiguracionEstandar();
        }


        internal void Configura(IApplicationBuilder p_aplicacion)
        {
            this.configuracion?.Configura(p_aplicacion);
        }









        private class ConfiguracionEstandar : IConfiguracion
        {
            public ConfiguracionEstandar()
            {
            }

            public void Configura(IApplicationBuilder p_aplicacion)
            {
                // Reads OpcionesDeTrazas from the application's service provider.
                // GetRequiredService throws if IOptions<OpcionesDeTrazas> cannot be resolved, so
                // the options must be registered before this runs.
                OpcionesDeTrazas opcionesDeTrazas = p_aplicacion.ApplicationServices.GetRequiredService<IOptions<OpcionesDeTrazas>>().Value;
                Traza.Iniciar(opcionesDeTrazas.RutaRaiz, opcionesDeTrazas.NombreFichero, opcionesDeTrazas.Filtro, opcionesDeTrazas.MaxDias);
            }
        }


        private interface IConfiguracion
        {
            void Configura(IApplicationBuilder p_aplicacion);
        }

        private IConfiguracion? configuracion;

        

    }
}
