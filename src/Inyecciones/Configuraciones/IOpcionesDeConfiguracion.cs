#nullable enable

namespace Dalrazo.Inyecciones.Configuraciones
{
    //Opciones de configuración que guarda un ProveedorDeOpcionesDeConfiguracion
    public interface IOpcionesDeConfiguracion
    {
    }
}
