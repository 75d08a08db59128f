/*
 * Public entry point for starting file tracing. The short overload passes a bare object, which has
 * no properties, so only the user and machine placeholders get replaced in the file name.
 */
#nullable enable

namespace Dalrazo.Trazas
{
    public static class Traza
    {
        public static void Iniciar(string? p_rutaRaiz, string? p_nombreFichero, string? p_filtro, int p_maxDiasTraza)
        {
            Iniciar(p_rutaRaiz, p_nombreFichero, new object(), p_filtro, p_maxDiasTraza);
        }
        public static void Iniciar(string? p_rutaRaiz, string? p_nombreFichero, object p_valores, string? p_filtro, int p_maxDiasTraza)
        {
            TrazaFichero.Iniciar(p_rutaRaiz, p_nombreFichero, p_valores, p_filtro, p_maxDiasTraza);
        }
    }
}
