/*
 * Passes trace output on to an inner listener only when the message matches a LIKE-style pattern.
 * In the pattern, '%' matches any run of characters, '_' matches exactly one, and other characters
 * compare case-insensitively under the current culture. An empty filter lets everything through.
 */
#nullable enable
using System;
using System.Diagnostics;

namespace Dalrazo.Trazas
{

    //Listener de traza que filtra por un patrón de caracteres de modo tipo LIKE
    internal class FiltroTraza : TraceListener
    {

        private string filtro;      //Filtro con el patrón a usar
        private TraceListener listener;


        public FiltroTraza(string filtro, TraceListener listener)
        {
            this.filtro = filtro;
            this.listener = listener;
        }

        public override void Flush()
        {
            listener.Flush();
        }

        public override void Write(string? message)
        {
            // Each Write fragment is tested on its own, so a line written in pieces may be partly
            // kept and partly dropped.
            if (string.IsNullOrEmpty(this.filtro) || OracleLike(message, this.filtro))
                listener.Write(message);
        }

        public override void WriteLine(string? message)
        {
            if (string.IsNullOrEmpty(this.filtro) || OracleLike(message, this.filtro))
                listener.WriteLine(message);
        }

        private static bool Iguales(char a, char b)
        {
            return string.Equals(Convert.ToString(a), Convert.ToString(b), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Walks both strings with pointers and stops at the terminating '\0' that fixed provides
        /// for strings. For example, pattern '%err_r%' on 'Un error grave' skips to the first 'e',
        /// matches 'error' up to the second '%', and then that trailing '%' returns true.
        /// </summary>
        private static unsafe bool OracleLike(string? texto, string patron)
        {
            if (texto == null)
                texto = "";

            fixed (char* pTexto = texto, pPatron = patron)
            {
                char* punteroTexto = pTexto, punteroPatron = pPatron;

                while (*punteroPatron != '\0')
                {
                    while (*punteroPatron == '%')
                    {
                        ++punteroPatron;
                        if (*punteroPatron == '\0')
                            return true;

                        // Moves to the next text character that the first pattern character after '%'
                        // matches: any one for '_', else an equal one.
                        while (*punteroTexto != '\0' && *punteroPatron != '_' && !Iguales(*punteroPatron, *punteroTexto))
                            ++punteroTexto;
                        if (*punteroTexto == '\0')
                        {
                            return false;
                        }
                        char* anclaTexto = punteroTexto;
                        char* anclaPatron = punteroPatron;
                        while (*punteroTexto != '\0' && *punteroPatron != '\0' && *punteroPatron != '%' && (Iguales(*punteroPatron, *punteroTexto) || *punteroPatron == '_'))
                        {
                            ++punteroTexto;
                            ++punteroPatron;
                        }
                        if (*punteroTexto == '\0' && *punteroPatron == '\0')
                            return true;
                        // The run after '%' failed part-way, so the search restarts one text
                        // character past the anchor, with the pattern stepped back onto the '%' to
                        // repeat the scan.
                        if (*punteroPatron != '%') //backtrack
                        {
                            punteroTexto = anclaTexto + 1;
                            punteroPatron = anclaPatron - 1;
                        }
                    }

                    // Outside '%' handling, characters must match one to one; running out of text
                    // here means the pattern is longer than the text.
                    if (*punteroTexto == '\0' || (*punteroPatron != '_' && !Iguales(*punteroPatron, *punteroTexto)))
                    {
                        return false;
                    }

                    ++punteroTexto;
                    ++punteroPatron;
                }
                // The whole pattern has been consumed, so it matches only if the text has been
                // consumed too.
                return *punteroTexto == '\0';
            }
        }
    }
}
