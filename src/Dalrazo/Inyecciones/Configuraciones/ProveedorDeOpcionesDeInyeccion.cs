namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Guarda las opciones de inyección de la aplicación, una por tipo.
	/// </summary>
	public class ProveedorDeOpcionesDeInyeccion
	{
		/// <summary>
		/// Opciones guardadas por su tipo.
		/// </summary>
		private readonly Dictionary<Type, IOpcionesDeInyeccion> opciones = new();

		/// <summary>
		/// Devuelve las opciones guardadas del tipo dado.
		/// </summary>
		/// <typeparam name="T">Tipo de las opciones.</typeparam>
		/// <returns>Las opciones, o null si no se han asignado.</returns>
		public T Dame<T>() where T : class, IOpcionesDeInyeccion
			=> opciones.GetValueOrDefault(typeof(T)) as T;

		/// <summary>
		/// Guarda las opciones dadas.
		/// </summary>
		/// <typeparam name="T">Tipo de las opciones.</typeparam>
		/// <param name="p_opciones">Opciones a guardar.</param>
		public void Asigna<T>(T p_opciones) where T : class, IOpcionesDeInyeccion
			=> opciones[typeof(T)] = p_opciones;
	}
}
