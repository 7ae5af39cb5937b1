using System;
using System.Data.Common;
using System.Diagnostics;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Clase estática que ofrece extensiones a IConstructorDeConexion.
    /// </summary>
    public static class IConstructorDeConexionExtensiones
    {
        /// <summary>
		/// Crea una conexión de base de datos a partir de una cadena de conexión capturando la excepción de conexión y cerrando el programa.
		/// </summary>
		/// <param name="p_constructorDeConexion">Constructor de conexiones.</param>
		/// <param name="p_cadenaConexion">Cadena de conexión con a partir de la que extraer programaticamente su conexión correspondiente.</param>
        /// <returns>La conexión de base de datos.</returns>
        public static DbConnection CreaConexionOSalir(this IConstructorDeConexion p_constructorDeConexion, string p_cadenaConexion)
		{
				// Any creation failure is traced and then ends the whole process with exit code 2.
				// The return after Environment.Exit is never reached.
				try
				{
					return p_constructorDeConexion.CreaConexion(p_cadenaConexion);
				}
				catch (Exception)
				{
					Trace.WriteLine("Imposible conectar con la base de datos.");
					Environment.Exit(2);

					return null;
				}
		}
    }
}
