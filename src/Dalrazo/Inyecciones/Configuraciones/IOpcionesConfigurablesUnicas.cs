namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Opciones de inyección con una única configuración elegida.
	/// </summary>
	/// <typeparam name="T">Tipo de la configuración.</typeparam>
	public interface IOpcionesConfigurablesUnicas<T>
	{
		/// <summary>
		/// Obtiene o asigna la configuración elegida.
		/// </summary>
		T Configuracion { get; set; }

		/// <summary>
		/// Quita la configuración elegida, de modo que no se registre ningún servicio.
		/// </summary>
		void Quita();
	}
}
