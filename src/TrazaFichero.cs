/*
 * Trace listener that writes to a text file in a per-day folder under a root path and deletes old
 * daily files. Iniciar builds the file name, then registers a chain in Trace.Listeners: a
 * ListenerConFormato wrapping an optional FiltroTraza, which wraps this listener. Each Write or
 * WriteLine opens the file through CompruebaFichero, writes, and closes it, so fichero is null
 * between calls. The first write of each day also removes files from folders older than
 * maxDiasTraza days.
 */
#nullable enable
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace Dalrazo.Trazas
{
    internal class TrazaFichero : TraceListener
    {
        private TrazaFichero(string? p_rutaRaiz, string? p_nombreFichero, int p_maxDiasTraza)
        {
            this.fichero = null;
            this.rutaRaiz = p_rutaRaiz;
            this.nombreFichero = p_nombreFichero;
            this.ultimaEscritura = DateTime.MinValue;
            this.maxDiasTraza = p_maxDiasTraza;
        }

        /// <summary>
        /// Opens the file only to flush and close it; the next write reopens it.
        /// </summary>
        public override void Flush()
        {
            this.CompruebaFichero();
            fichero.Flush();
            fichero.Close();
            fichero = null;
        }

        public override void Write(string? p_mensaje)
        {
            this.CompruebaFichero();
            // Copies the global Trace.AutoFlush, which Iniciar sets to true.
            fichero.AutoFlush = Trace.AutoFlush;
            fichero.Write(p_mensaje);
            fichero.Close();
            fichero = null;

        }

        public override void WriteLine(string? p_mensaje)
        {
            this.CompruebaFichero();
            fichero.AutoFlush = Trace.AutoFlush;
            fichero.WriteLine(p_mensaje);
            fichero.Close();
            fichero = null;
        }

        private void CompruebaFichero()
        {
            if (this.ultimaEscritura != DateTime.Today && fichero != null)
            {
                fichero.Close();
                fichero = null;
            }
            string l_ruta = ObtenerCarpeta();
            string l_nombreFichero = ObtenerNombreFichero();
            if (fichero == null)
            {
                //Nombre del fichero
                string l_carpetaFichero = Path.Combine(l_ruta, DateTime.Today.ToString("yyyy_MM_dd"));
                // Characters not allowed in paths become '#' in the folder path, and characters
                // not allowed in file names become '#' in the name. Both replacements happen
                // before the folder is created.
                char[] l_caracteresMalos;
                l_caracteresMalos = Path.GetInvalidPathChars();
                foreach (char l_caracterMalo in l_caracteresMalos)
                    l_carpetaFichero = l_carpetaFichero.Replace(l_caracterMalo, '#');
                Directory.CreateDirectory(l_carpetaFichero);
                l_caracteresMalos = Path.GetInvalidFileNameChars();
                foreach (char l_caracterMalo in l_caracteresMalos)
                    l_nombreFichero = l_nombreFichero.Replace(l_caracterMalo, '#');
                string l_rutaFichero = Path.Combine(l_carpetaFichero, l_nombreFichero);

                //Abrimos el fichero de traza
                try
                {
                    // Opens in append mode, so repeated writes during the day add to the same
                    // file.
                    fichero = new StreamWriter(l_rutaFichero, true);
                }
                catch (Exception)
                {
                    //Si no se puede abrir, abrimos otro fichero con nombre único en modo append
                    string l_nombreRaiz = Path.GetFileNameWithoutExtension(this.nombreFichero);
                    string l_extension = Path.GetExtension(this.nombreFichero);
                    // The fallback name is the original name plus three underscores and a new
                    // GUID, keeping the extension. ObtenerFicheros looks for the same '___' form,
                    // so these files are also read and cleaned up.
                    l_nombreRaiz = $"{l_nombreRaiz}___{Guid.NewGuid()}";
                    l_rutaFichero = Path.Combine(l_carpetaFichero, l_nombreRaiz);
                    l_rutaFichero = Path.ChangeExtension(l_rutaFichero, l_extension);
                    fichero = new StreamWriter(l_rutaFichero, true);
                }

            }
            // ultimaEscritura starts at DateTime.MinValue, so cleanup runs on the first write
            // after start-up and then on the first write of each new day.
            if (this.ultimaEscritura != DateTime.Today)
                EliminarFicherosAntiguos(l_ruta, l_nombreFichero);
            this.ultimaEscritura = DateTime.Today;
        }

        private string? ObtenerNombreFichero()
        {
            return nombreFichero;
        }

        private string? ObtenerCarpeta()
        {
            return rutaRaiz;
        }

        /// <summary>
        /// Replaces '$(Name)' with each public property value of p_valores, then '{$usuario}' and
        /// '{$maquina}' with the user and machine names; an empty name becomes 'Trazas.txt'. For
        /// example, with p_valores new { App = "Api" }, '$(App)_{$maquina}.log' becomes 'Api_'
        /// followed by the machine name and '.log'.
        /// </summary>
        public static void Iniciar(string? p_rutaRaiz, string? p_nombreFichero, object p_valores, string? p_filtro, int p_maxDiasTraza)
        {
            string nombreFichero;
            if (!string.IsNullOrEmpty(p_nombreFichero))
            {
                //Hacemos los reemplazos de los valores, el usuario y la máquina
                var valores = p_valores.GetType().GetProperties().Select(p_propiedad => new
                {
                    Nombre = $"$({p_propiedad.Name})",
                    Valor = Convert.ToString(p_propiedad.GetValue(p_valores, null))
                })
                .Concat(new[]{
                    new { Nombre = "{$usuario}", Valor = Environment.UserName },
                    new { Nombre = "{$maquina}", Valor = Environment.MachineName }
                });
                foreach (var valor in valores)
                {
                    p_nombreFichero = p_nombreFichero.Replace(valor.Nombre, valor.Valor);
                }
                nombreFichero = p_nombreFichero;
            }
            else
            {
                //Si no se ponen datos en el nombre de fichero se pone uno por defecto
                nombreFichero = "Trazas.txt";
            }
            // Nothing is registered when the root path is null or empty, so tracing stays off.
            if (!string.IsNullOrEmpty(p_rutaRaiz))
            {
                Trace.AutoFlush = true;
                TraceListener l_listener = new TrazaFichero(p_rutaRaiz, nombreFichero, p_maxDiasTraza);
                if (!string.IsNullOrEmpty(p_filtro))
                    l_listener = new FiltroTraza(p_filtro, l_listener);
                // The formatter is outermost, so the filter sees text already prefixed with the
                // timestamp. A filter pattern usually needs a leading '%' to get past that prefix.
                l_listener = new ListenerConFormato(l_listener);
                Trace.Listeners.Add(l_listener);
            }
        }

        private void EliminarFicherosAntiguos(string p_carpetaRaiz, string p_nombreFichero)
        {
            // Picks folders dated strictly before today minus maxDiasTraza. With 7, a folder 8
            // days old is cleared and one exactly 7 days old is kept.
            var carpetasAnteriores = ObtenerCarpetasAnteriores(p_carpetaRaiz, DateTime.Today.AddDays(-maxDiasTraza));
            var ficherosBorrar = ObtenerFicheros(p_nombreFichero, carpetasAnteriores);

            //Borramos los ficheros
            fichero.WriteLine($"Borrando trazas con antigüedad superior a {maxDiasTraza} días...");
            foreach (var ficheroBorrar in ficherosBorrar)
            {
                fichero.WriteLine($"Borrando {ficheroBorrar}...");
                try
                {
                    File.Delete(ficheroBorrar);
                }
                catch (Exception exception)
                {
                    fichero.WriteLine($"{ficheroBorrar}: [{exception.GetType().Name}] {exception.Message}");
                }
            }

            //Borramos las carpetas si están vacías
            foreach (var carpeta in carpetasAnteriores)
            {
                // A folder is removed only when it holds no files at all, including files from
                // other trace names.
                if (!Directory.GetFiles(carpeta).Any())
                {
                    fichero.WriteLine($"Borrando carpeta {carpeta}...");
                    try
                    {
                        Directory.Delete(carpeta);
                    }
                    catch (Exception exception)
                    {
                        fichero.WriteLine($"{carpeta}: [{exception.GetType().Name}] {exception.Message}");
                    }
                }
            }

        }

        private static string[] ObtenerFicheros(string p_nombreFichero, string[] p_carpetas)
        {
            // For each folder, returns files with exactly the given name plus fallback files named
            // 'root___*.ext'. Distinct removes duplicates within a folder.
            return p_carpetas.SelectMany(p_ruta =>
                Directory.GetFiles(p_ruta, p_nombreFichero)
                    .Concat(Directory.GetFiles(p_ruta, Path.ChangeExtension($"{Path.GetFileNameWithoutExtension(p_nombreFichero)}___*", Path.GetExtension(p_nombreFichero))))
                    .Distinct())
                .ToArray();
        }

        private string[] ObtenerCarpetasAnteriores(string p_carpetaRaiz, DateTime p_fecha)
        {
            return Directory.GetDirectories(p_carpetaRaiz)
                .Select(p_ruta => new { Ruta = p_ruta, Regex = Regex.Match(Path.GetFileName(p_ruta), @"^(?<anio>\d{4})_(?<mes>\d{2})_(?<dia>\d{2})$") })
                .Where(p_carpeta => p_carpeta.Regex.Success && DateTime.TryParseExact(p_carpeta.Regex.Value, "yyyy_MM_dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                .Select(p_carpeta => new { p_carpeta.Ruta, Fecha = new DateTime(int.Parse(p_carpeta.Regex.Groups["anio"].Value), int.Parse(p_carpeta.Regex.Groups["mes"].Value), int.Parse(p_carpeta.Regex.Groups["dia"].Value)) })
                .Where(p_carpeta => p_carpeta.Fecha < p_fecha)
                .Select(p_carpeta => p_carpeta.Ruta)
                .ToArray();
        }

        public IEnumerable<string> ObtenerLineas()
        {
            string carpetaRaiz = this.ObtenerCarpeta();
            string nombreFichero = this.ObtenerNombreFichero();
            // A cutoff of tomorrow takes in today's folder, so every dated folder up to today is
            // read. The lines are read lazily as the result is enumerated.
            var carpetasAnteriores = ObtenerCarpetasAnteriores(carpetaRaiz, DateTime.Today.AddDays(1));
            var ficheros = ObtenerFicheros(nombreFichero, carpetasAnteriores);
            var lineas = ficheros.SelectMany(p_fichero => File.ReadAllLines(p_fichero));
            return lineas;
        }

        /// <summary>
        /// Date of the last write, compared with DateTime.Today to detect a new day.
        /// </summary>
        private DateTime ultimaEscritura;
        private string? rutaRaiz;
        private string? nombreFichero;
        private StreamWriter? fichero;
        private int maxDiasTraza;
    }
}
