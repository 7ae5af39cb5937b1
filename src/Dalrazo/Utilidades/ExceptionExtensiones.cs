using System.Diagnostics;

namespace Dalrazo.Utilidades
{
	/// <summary>
	/// Clase estática que ofrece extensiones a Exception.
	/// </summary>
	public static class ExceptionExtensiones
	{
		/// <summary>
		/// Escribe la excepción en la traza.
		/// </summary>
		/// <param name="p_excepcion">Excepción a trazar.</param>
		public static void Trazar(this Exception p_excepcion)
		{
			Trace.WriteLine($"Error: {p_excepcion}");
		}
	}
}
