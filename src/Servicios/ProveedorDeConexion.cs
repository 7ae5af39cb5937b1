using Microsoft.AspNetCore.Http;
using Dalrazo.Bd.Modelos;
using System;
using System.Collections.Concurrent;
using System.Data.Common;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Implementa un proveedor de conexiones abstractas de base de datos.
    /// </summary>
    public class ProveedorDeConexion : IProveedorDeConexion, IDisposable
	{
        #region Miembros

        #region Privados

        /// <summary>
        /// Diccionario de conexiones creadas con su identificador.
        /// </summary>
        private readonly ConcurrentDictionary<string, DbConnection> conexiones = new ConcurrentDictionary<string, DbConnection>();

		/// <summary>
		/// Acceso al contexto http de la petición.
		/// </summary>
		private readonly IHttpContextAccessor accesorAlContextoHttp;

		/// <summary>
		/// Proveedor de credenciales de base de datos.
		/// </summary>
		private readonly IProveedorDeCredencialesBD proveedorDeCredenciales;

		/// <summary>
		/// Proveedor de constructores de cadenas de conexión.
		/// </summary>
		private readonly IProveedorDeConstructorDeCadenaConexion proveedorDeconstructoresDeCadenaConexion;

		/// <summary>
		/// Proveedor de constructores de conexiones.
		/// </summary>
		private readonly IProveedorDeConstructorDeConexion proveedorDeconstructoresDeConexion;

		/// <summary>
		/// Indica si se ha invocado al método Dispose.
		/// </summary>
		private bool _disposed;

        #endregion Privados

        #endregion Miembros

        #region Constructores

        /// <summary>
		/// Construye una instancia de ProveedorDeConexion.
		/// </summary>
		/// <param name="p_accesorAlContextoHttp">Acceso al contexto http de la petición.</param>
		/// <param name="p_proveedorDeCredenciales">Proveedor de credenciales de base de datos.</param>
		/// <param name="p_proveedorDeconstructoresDeCadenaConexion">Proveedor de constructores de cadenas de conexión</param>
		/// <param name="p_proveedorDeconstructoresDeConexion">Proveedor de constructores de conexiones</param>
		public ProveedorDeConexion(IHttpContextAccessor p_accesorAlContextoHttp, IProveedorDeCredencialesBD p_proveedorDeCredenciales, IProveedorDeConstructorDeCadenaConexion p_proveedorDeconstructoresDeCadenaConexion, IProveedorDeConstructorDeConexion p_proveedorDeconstructoresDeConexion)
		{
			accesorAlContextoHttp = p_accesorAlContextoHttp;
			proveedorDeCredenciales = p_proveedorDeCredenciales;
			proveedorDeconstructoresDeCadenaConexion = p_proveedorDeconstructoresDeCadenaConexion;
			proveedorDeconstructoresDeConexion = p_proveedorDeconstructoresDeConexion;
		}

		#endregion

		#region Métodos

		/// <inheritdoc />
		public DbConnection DameConexion(string p_identificador)
		{
			// null and "" share one cache entry, so DameConexion() and DameConexion("") return the
			// same connection. Cached connections are returned whatever their current state.
			string v_identificador = p_identificador ?? "";

			if (conexiones.TryGetValue(v_identificador, out DbConnection v_conexion)) return v_conexion;

			// Credentials are requested with the original identifier, not with the normalised
			// cache key.
			CredencialesBD v_credenciales = proveedorDeCredenciales.DameCredencialesBD(p_identificador);

			if (v_credenciales == null)
				throw new Exception("No se han podido obtener las credenciales de base de datos");

			v_conexion = DameConexion(v_credenciales);

			// Two callers can both miss the cache and each build a connection. The update lambda
			// disposes the one just built and keeps the stored one, so every caller receives the
			// same instance.
			return conexiones.AddOrUpdate(v_identificador, v_conexion, (k, v) =>
			{
				v_conexion.Dispose();
				return v;
			});
		}

		/// <summary>
		/// Devuelve la conexión a la base de datos a partir de sus credenciales de base de datos.
		/// </summary>
		/// <param name="p_credenciales">Credenciales de la base de datos.</param>
		/// <returns>La conexión de base de datos.</returns>
		protected virtual DbConnection DameConexion(CredencialesBD p_credenciales)
		{
			// Both lookups use p_credenciales.Controlador, so the string builder and the
			// connection builder must exist under the same key.
			string v_cadenaConexion = proveedorDeconstructoresDeCadenaConexion.DameConstructorDeCadenaConexion(p_credenciales.Controlador).CreaCadenaConexion(p_credenciales);
            
			return proveedorDeconstructoresDeConexion.DameConstructorDeConexion(p_credenciales.Controlador).CreaConexion(v_cadenaConexion);
		}

		#region IDisposable Support

		/// <inheritdoc />
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Implementación del Dispose del patrón Dispose.
		/// </summary>
		/// <param name="disposing">Indica si se ha solicitado la eliminación de recursos.</param>
		protected virtual void Dispose(bool disposing)
		{
			// Cached connections are owned by this provider and disposed here. Connections already
			// handed out become unusable afterwards.
			if (_disposed) return;

			if (disposing)
			{
				foreach (DbConnection v_conexion in conexiones.Values)
				{
					if (v_conexion == null) return;

					v_conexion.Dispose();
				}
			}

			_disposed = true;
		}

		#endregion


		#endregion
	}
}
