using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Clase estática dedicada a la configuración de las inyeccion de unidades de trabajo de la aplicación.
    /// </summary>
    public static class ConfiguracionDeUnidadesDeTrabajo
	{
		/// <summary>
		/// Configura la inyección de unidades de trabajo de la aplicación.
		/// </summary>
		/// <param name="p_servicios">Colección de servicios de la aplicación.</param>
		/// <param name="p_opciones">Opciones de inyección de unidades de trabajo.</param>
		public static void ConfiguraUnidadesDeTrabajo(this IServiceCollection p_servicios, OpcionesDeInyeccionDeUnidadesDeTrabajo p_opciones)
		{
			// Options are applied at this point, so only what has been set on p_opciones before
			// this call reaches Configura.
			p_opciones.Configura(p_servicios);
		}

		/// <summary>
		/// Configura la inyección de unidades de trabajo de la aplicación.
		/// </summary>
		/// <param name="p_servicios">Colección de servicios de la aplicación.</param>
		/// <param name="p_opciones">Proveedor de opciones de inyección.</param>
		public static void ConfiguraUnidadesDeTrabajo(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
		{
			// Goes through UnidadesDeTrabajo(), so a provider that holds no options still yields a
			// default instance instead of passing null to Configura.
			p_servicios.ConfiguraUnidadesDeTrabajo(p_opciones.UnidadesDeTrabajo());
		}

		/// <summary>
		/// Obtiene las opciones de inyección de unidades de trabajo.
		/// </summary>
		/// <param name="p_proveedor">Proveedor de opciones de inyección.</param>
		/// <returns>Las opciones de inyección.</returns>
		public static OpcionesDeInyeccionDeUnidadesDeTrabajo UnidadesDeTrabajo(this ProveedorDeOpcionesDeInyeccion p_proveedor)
		{
			// Get-or-create: when the provider has no options of this type, a default instance is
			// created, handed to Asigna and returned, and the caller can then configure it
			// further.
			OpcionesDeInyeccionDeUnidadesDeTrabajo v_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeUnidadesDeTrabajo>();
			if (v_opciones == null)
			{
				v_opciones = new OpcionesDeInyeccionDeUnidadesDeTrabajo();

				p_proveedor.Asigna(v_opciones);
			}

			return v_opciones;
		}
	}
}
