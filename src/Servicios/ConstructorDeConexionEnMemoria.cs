using Microsoft.Data.Sqlite;
using Dalrazo.Bd.Atributos;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Constructor de cadenas de conexión y de conexiones Sqlite en memoria compartida.
	/// </summary>
	[ControladorBd(ControladorBD.EnMemoria)]
	public class ConstructorDeConexionEnMemoria : ConstructorDeConexionSqlite
	{
		/// <inheritdoc />
		public override string CreaCadenaConexion(CredencialesBD p_credenciales)
			=> new SqliteConnectionStringBuilder { DataSource = p_credenciales.Bd, Mode = SqliteOpenMode.Memory, Cache = SqliteCacheMode.Shared }.ConnectionString;
	}
}
