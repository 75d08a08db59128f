/*
 * Decorates another listener so that every line of trace output starts with the current date and
 * time. The salto field records whether the previous output ended a line, so only the first
 * fragment after a line break gets a timestamp prefix.
 */
#nullable enable
using System;
using System.Diagnostics;

namespace Dalrazo.Trazas
{
    //Decorador del listener de traza para que ponga fecha después de cada salto de linea
    internal class ListenerConFormato : TraceListener
    {

        private TraceListener listener;
        private bool salto;
        public ListenerConFormato(TraceListener p_listener)
        {

            this.listener = p_listener;
            this.salto = true;
        }

        public override void Write(string? p_mensaje)
        {
            Escribir(p_mensaje ?? "");
        }

        public override void WriteLine(string? p_mensaje)
        {
            EscribirYSaltar(p_mensaje ?? "");
        }

        private void Escribir(string? p_mensaje)
        {
            // Line breaks are first swapped for a marker plus a timestamp and only turned into
            // Environment.NewLine at the end. This keeps the inserted breaks from being hit by the
            // later replacements of '\n' and '\f'. A form feed also counts as a line break.
            p_mensaje = p_mensaje.Replace(Environment.NewLine, $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("\n", $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("\f", $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("... .- .-.. - ---", Environment.NewLine);
            if (salto)
                this.listener.Write($"{DateTime.Now} - {p_mensaje}");
            else
                this.listener.Write(p_mensaje);
            // Set from the transformed text; it decides whether the next Write gets a timestamp
            // prefix.
            salto = p_mensaje.EndsWith(Environment.NewLine);
        }

        private void EscribirYSaltar(string? p_mensaje)
        {
            p_mensaje = p_mensaje.Replace(Environment.NewLine, $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("\n", $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("\f", $"... .- .-.. - ---{DateTime.Now.ToString()} - ");
            p_mensaje = p_mensaje.Replace("... .- .-.. - ---", Environment.NewLine);
            if (salto)
                this.listener.WriteLine($"{DateTime.Now} - {p_mensaje}");
            else
                this.listener.WriteLine(p_mensaje);
            salto = true;
        }
    }
}
