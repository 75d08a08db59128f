#nullable enable
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

// Trace.Listeners es de todo el proceso
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalrazo.Trazas.Tests
{
    //Base de las pruebas: carpeta raíz temporal y limpieza de los listeners que añada la prueba
    public abstract class PruebaDeTrazas : IDisposable
    {
        protected readonly string rutaRaiz = Path.Combine(Path.GetTempPath(), $"trazas_{Guid.NewGuid():N}");
        private readonly TraceListener[] listenersPrevios = Trace.Listeners.Cast<TraceListener>().ToArray();

        protected int ListenersAnadidos => Trace.Listeners.Count - listenersPrevios.Length;

        protected string RutaDeHoy(string p_nombreFichero)
        {
            return Path.Combine(rutaRaiz, DateTime.Today.ToString("yyyy_MM_dd"), p_nombreFichero);
        }

        //Líneas del fichero de hoy sin la primera, que es la de limpieza
        protected string[] LineasDeHoy(string p_nombreFichero)
        {
            return File.ReadAllLines(RutaDeHoy(p_nombreFichero)).Skip(1).ToArray();
        }

        //Comprueba que la línea empieza con su hora y devuelve el resto
        protected static string SinHora(string p_linea)
        {
            int l_separador = p_linea.IndexOf(" - ");
            Assert.True(l_separador > 0 && DateTime.TryParse(p_linea.Substring(0, l_separador), out _), p_linea);
            return p_linea.Substring(l_separador + 3);
        }

        public void Dispose()
        {
            foreach (var l_listener in Trace.Listeners.Cast<TraceListener>().Except(listenersPrevios).ToArray())
                Trace.Listeners.Remove(l_listener);
            if (Directory.Exists(rutaRaiz))
                Directory.Delete(rutaRaiz, true);
        }
    }
}
