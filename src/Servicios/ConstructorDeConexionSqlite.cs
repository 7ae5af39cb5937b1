using System.Data.Common;
using Microsoft.Data.Sqlite;
using Dalrazo.Bd.Atributos;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Constructor de cadenas de conexión y de conexiones Sqlite sobre un fichero.
	/// </summary>
	[ControladorBd(ControladorBD.Sqlite)]
	public class ConstructorDeConexionSqlite : IConstructorDeCadenaConexion, IConstructorDeConexion
	{
		/// <inheritdoc />
		public virtual string CreaCadenaConexion(CredencialesBD p_credenciales)
			=> new SqliteConnectionStringBuilder { DataSource = p_credenciales.Bd }.ConnectionString;

		/// <inheritdoc />
		public DbConnection CreaConexion(string p_cadenaConexion)
			=> new SqliteConnection(p_cadenaConexion);
	}
}
