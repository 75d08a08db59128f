#nullable enable

namespace Dalrazo.Trazas.Configuraciones
{
    //Opciones para trazas
    public class OpcionesDeTrazas
    {
        //Ruta raíz utilizada para las trazas
        public string? RutaRaiz { get; set; }

        //Nombre del fichero de trazas
        public string? NombreFichero { get; set; }

        //Filtro que se usará para las trazas
        public string? Filtro { get; set; }

        //Maximos dias que se guardaran en las trazas
        public int MaxDias { get; set; }
    }
}
