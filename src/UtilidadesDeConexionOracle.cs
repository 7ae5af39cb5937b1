namespace Dalrazo.Bd
{
	/// <summary>
	/// Clase que ofrece utilidades relacionadas con conexiones Oracle.
	/// </summary>
	internal class UtilidadesDeConexionOracle
	{
		/// <summary>
		/// Trata una cadena de conexión, identificando usuario, password, y bd.
		/// </summary>
		/// <param name="p_cadenaDeConexion">Cadena de conexión a tratar.</param>
		/// <param name="p_usuario">Devuelve nombre de usuario.</param>
		/// <param name="p_password">Devuelve password.</param>
		/// <param name="p_bd">Devuelve nombre de bd.</param>
		public static void TrataCadenaDeConexion(string p_cadenaDeConexion, out string p_usuario, out string p_password, out string p_bd)
		{
			string v_restoCadenaConexion = p_cadenaDeConexion;
			string v_usuario;
			string v_password = null;
			string v_bd = null;

			// Splits "usuario/password@bd" at the first '/' and then at the first '@'. A separator
			// at position 0 does not count. Example: "scott/tiger@orcl" gives scott, tiger and
			// orcl; "scott@orcl" gives no password; "/x" is all user.
			int v_pos = v_restoCadenaConexion.IndexOf('/');

			if (v_pos > 0)
			{
				v_usuario = v_restoCadenaConexion.Substring(0, v_pos);

				v_restoCadenaConexion = v_restoCadenaConexion.Substring(v_pos + 1);

				v_pos = v_restoCadenaConexion.IndexOf('@');

				if (v_pos > 0)
				{
					v_password = v_restoCadenaConexion.Substring(0, v_pos);
					v_bd = v_restoCadenaConexion.Substring(v_pos + 1);
				}
				else v_password = v_restoCadenaConexion;
			}
			else
			{
				v_pos = v_restoCadenaConexion.IndexOf('@');

				if (v_pos > 0)
				{
					v_usuario = v_restoCadenaConexion.Substring(0, v_pos);
					v_bd = v_restoCadenaConexion.Substring(v_pos + 1);
				}
				else v_usuario = v_restoCadenaConexion;
			}

			// Absent parts come back null, and present parts are trimmed.
			p_usuario = v_usuario?.Trim();
			p_password = v_password?.Trim();
			p_bd = v_bd?.Trim();
		}
	}
}
