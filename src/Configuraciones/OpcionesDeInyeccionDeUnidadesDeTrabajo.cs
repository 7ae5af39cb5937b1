using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Bd.Configuraciones;

/// <inheritdoc/>
public class OpcionesDeInyeccionDeUnidadesDeTrabajo : IOpcionesDeInyeccion, IOpcionesConfigurablesUnicas<OpcionesDeInyeccionDeUnidadesDeTrabajo.IConfiguracion>
{
    private      IConfiguracion configuracion;
    IConfiguracion IOpcionesConfigurablesUnicas<IConfiguracion>.Configuracion
    {
        get => configuracion;
        set => configuracion = value;
    }

    /// <inheritdoc/>
    internal void Configura(IServiceCollection p_servicios)
    {
        // If Usa was never called, or Quita cleared it, no work-unit services are registered.
        configuracion?.Configura(p_servicios);
    }

    /// <inheritdoc/>
    public void Quita()
    {
        configuracion = null;
    }

    /// <summary>
    /// Usa la fábrica de Uds. de Trabajo dada en toda la aplicación.
    /// </summary>
    /// <typeparam name="T">Fábrica de Uds. de Trabajo.</typeparam>
    public void Usa<T>()
        where T : class, IProveedorDeUnidadesDeTrabajo
    {
        // Only the last factory type chosen is kept.
        configuracion = new Configuracion<T>();
    }

    private class Configuracion<T> : IConfiguracion where T : class, IProveedorDeUnidadesDeTrabajo
    {
        public void Configura(IServiceCollection p_servicios)
        {
            p_servicios.AddScoped<IProveedorDeUnidadesDeTrabajo, T>();
            // Each scope gets one work unit from its own scoped factory. Repeated resolves within
            // that scope return the same instance.
            p_servicios.AddScoped<IUnidadDeTrabajo>(s => s.GetRequiredService<IProveedorDeUnidadesDeTrabajo>().DameUnidadDeTrabajo());
        }
    }

    /// <summary>
    /// Configuración
    /// </summary>
    public interface IConfiguracion
    {
        /// <summary>
        /// Configura los servicios.
        /// </summary>
        /// <param name="p_servicios">Colección de servicios.</param>
        void Configura(IServiceCollection p_servicios);
    }
}
