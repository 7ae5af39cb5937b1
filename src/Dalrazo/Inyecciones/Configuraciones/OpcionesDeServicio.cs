using Microsoft.Extensions.DependencyInjection;

namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Opciones de registro de un servicio principal y de los servicios que este usa.
	/// </summary>
	public class OpcionesDeServicio
	{
		/// <summary>
		/// Registros de los servicios usados, a partir del ciclo de vida del servicio principal.
		/// </summary>
		private readonly List<Func<ServiceLifetime, ServiceDescriptor>> registros = new();

		/// <summary>
		/// Ciclo de vida del servicio principal.
		/// </summary>
		internal ServiceLifetime CicloDeVida { get; private set; }

		/// <summary>
		/// Indica el ciclo de vida del servicio principal.
		/// </summary>
		/// <param name="p_cicloDeVida">Ciclo de vida.</param>
		public void TieneCicloDeVida(ServiceLifetime p_cicloDeVida)
		{
			CicloDeVida = p_cicloDeVida;
		}

		/// <summary>
		/// Registra un servicio que usa el servicio principal.
		/// </summary>
		/// <typeparam name="TInterfaz">Tipo del servicio.</typeparam>
		/// <typeparam name="TServicio">Tipo de la implementación.</typeparam>
		/// <param name="p_cicloDeVida">Ciclo de vida; si es null, el del servicio principal.</param>
		protected void Usa<TInterfaz, TServicio>(ServiceLifetime? p_cicloDeVida)
			where TServicio : class, TInterfaz
		{
			registros.Add(p_principal => new ServiceDescriptor(typeof(TInterfaz), typeof(TServicio), p_cicloDeVida ?? p_principal));
		}

		/// <summary>
		/// Registra un servicio que usa el servicio principal, creado por la función dada.
		/// </summary>
		/// <typeparam name="TInterfaz">Tipo del servicio.</typeparam>
		/// <typeparam name="TServicio">Tipo de la implementación.</typeparam>
		/// <param name="p_proveedor">Función que crea el servicio.</param>
		/// <param name="p_cicloDeVida">Ciclo de vida; si es null, el del servicio principal.</param>
		protected void Usa<TInterfaz, TServicio>(Func<IServiceProvider, TServicio> p_proveedor, ServiceLifetime? p_cicloDeVida)
			where TServicio : class, TInterfaz
		{
			registros.Add(p_principal => new ServiceDescriptor(typeof(TInterfaz), p_proveedor, p_cicloDeVida ?? p_principal));
		}

		/// <summary>
		/// Devuelve los registros de los servicios usados.
		/// </summary>
		internal IEnumerable<ServiceDescriptor> DameRegistros()
			=> registros.Select(p_registro => p_registro(CicloDeVida));
	}
}
