using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Clase estática que ofrece extensiones a IServiceCollection.
	/// </summary>
	public static class IServiceCollectionExtensiones
	{
		/// <summary>
		/// Registra un servicio principal con sus opciones, y los servicios que este usa.
		/// </summary>
		/// <typeparam name="TInterfaz">Tipo del servicio principal.</typeparam>
		/// <typeparam name="TServicio">Tipo de la implementación.</typeparam>
		/// <typeparam name="TOpciones">Tipo de las opciones.</typeparam>
		/// <param name="p_servicios">Colección de servicios.</param>
		/// <param name="p_configuracion">Configuración de las opciones.</param>
		public static void IncluyeServicio<TInterfaz, TServicio, TOpciones>(this IServiceCollection p_servicios, Action<TOpciones> p_configuracion)
			where TServicio : class, TInterfaz
			where TOpciones : OpcionesDeServicio, new()
		{
			TOpciones v_opciones = new();

			p_configuracion(v_opciones);

			p_servicios.Add(new ServiceDescriptor(typeof(TInterfaz), typeof(TServicio), v_opciones.CicloDeVida));

			// Se añaden sin reemplazar: varios constructores del mismo tipo conviven.
			foreach (ServiceDescriptor v_registro in v_opciones.DameRegistros())
				p_servicios.Add(v_registro);
		}
	}
}
