#nullable enable
using System;
using System.Collections.Generic;

namespace Dalrazo.Inyecciones.Configuraciones
{
    //Guarda una instancia de opciones de configuración por cada tipo
    public class ProveedorDeOpcionesDeConfiguracion
    {
        //Devuelve las opciones guardadas para el tipo, o null si no hay
        public T? Dame<T>() where T : class, IOpcionesDeConfiguracion
        {
            return this.opciones.TryGetValue(typeof(T), out var l_opciones) ? (T)l_opciones : null;
        }

        //Guarda las opciones bajo su tipo
        public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeConfiguracion
        {
            this.opciones[typeof(T)] = p_opciones;
        }

        private Dictionary<Type, IOpcionesDeConfiguracion> opciones = new Dictionary<Type, IOpcionesDeConfiguracion>();
    }
}
