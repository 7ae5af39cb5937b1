using System.Data.Common;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Define el contrato de un proveedor de conexiones abstractas de base de datos.
    /// </summary>
    public interface IProveedorDeConexion
    {
        /// <summary>
        /// Devuelve conexión de base de datos a partir de la identificación sobre la que se desea trabajar.
        /// </summary>
        /// <param name="p_identificador">Identificación sobre la que se desea trabajar.</param>
        /// <returns>La conexión de base de datos</returns>
        DbConnection DameConexion(string p_identificador);

        /// <summary>
        /// Devuelve conexión de base de datos.
        /// </summary>
        /// <returns>La conexión de base de datos.</returns>
        public DbConnection DameConexion()
			=> DameConexion(default);
    }
}
