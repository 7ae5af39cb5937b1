using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Clase estática dedicada a la configuración de las inyeccion de base de datos de la aplicación.
	/// </summary>
	public static class ConfiguracionDeBd
	{
		/// <summary>
		/// Configura la inyección de base de datos de la aplicación.
		/// </summary>
		/// <param name="p_servicios">Colección de servicios de la aplicación.</param>
		/// <param name="p_opciones">Opciones de inyección de base de datos.</param>
		public static void ConfiguraBd(this IServiceCollection p_servicios, OpcionesDeInyeccionDeBd p_opciones)
		{
			// Options are applied at this point, so only what has been set on p_opciones before
			// this call reaches Configura.
			p_opciones.Configura(p_servicios);
		}

		/// <summary>
		/// Configura la inyección de base de datos de la aplicación.
		/// </summary>
		/// <param name="p_servicios">Colección de servicios de la aplicación.</param>
		/// <param name="p_opciones">Proveedor de opciones de inyección.</param>
		public static void ConfiguraBd(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
		{
			// Goes through Bd(), so a provider that holds no options still yields a default
			// instance instead of passing null to Configura.
			p_servicios.ConfiguraBd(p_opciones.Bd());
		}

		/// <summary>
		/// Obtiene las opciones de inyección de base de datos.
		/// </summary>
		/// <param name="p_proveedor">Proveedor de opciones de inyección.</param>
		/// <returns>Las opciones de inyección.</returns>
		public static OpcionesDeInyeccionDeBd Bd(this ProveedorDeOpcionesDeInyeccion p_proveedor)
		{
			// Get-or-create: when the provider has no options of this type, a default instance is
			// created and handed to Asigna before it is returned.
			OpcionesDeInyeccionDeBd v_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeBd>();

			if (v_opciones == null)
			{
				v_opciones = new OpcionesDeInyeccionDeBd();

				p_proveedor.Asigna(v_opciones);
			}

			return v_opciones;
		}
	}
}
