using System.Data.Common;
using Oracle.ManagedDataAccess.Client;
using Dalrazo.Bd.Atributos;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Constructor de cadenas de conexión y de conexiones Oracle.
	/// </summary>
	[ControladorBd(ControladorBD.OraManagedDA)]
	public class ConstructorDeConexionOracle : IConstructorDeCadenaConexion, IConstructorDeConexion
	{
		/// <inheritdoc />
		public string CreaCadenaConexion(CredencialesBD p_credenciales)
			=> new OracleConnectionStringBuilder
			{
				UserID = p_credenciales["usuario"],
				Password = p_credenciales["password"],
				DataSource = p_credenciales.Bd
			}.ConnectionString;

		/// <inheritdoc />
		public DbConnection CreaConexion(string p_cadenaConexion)
			=> new OracleConnection(p_cadenaConexion);
	}
}
