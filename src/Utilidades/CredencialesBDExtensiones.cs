using System;
using System.Text.RegularExpressions;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Utilidades
{
	/// <summary>
	/// Clase estática que ofrece metodos de extensión a los tipos String y CredencialesBD.
	/// </summary>
	public static class CredencialesBDExtensiones
	{
		/// <summary>
		/// Expresiones regulares que permiten identificar los posibles tipos de cadenas.
		/// </summary>
		private static readonly (Regex, Func<Match, CredencialesBD>)[] Instanciadores =
		{
			(new Regex(@"^(?<Usuario>[^/]*)/(?<Password>[^@]*)@(?<Bd>[\w\W]*)$"), InstanciadorCredencialesBdOracle),
			(new Regex(@"^sqlite;(?<Bd>.*)$"), InstanciadorCredencialesBdSqlite),
			(new Regex(@"^enmemoria;(?<Bd>.*)$"), InstanciadorCredencialesEnMemoria)
		};

		/// <summary>
		/// Crea credenciales a partir de un uid, identificando el tipo de uid al que corresponde.
		/// La identificación de las cadenas se hace por medio de los instanciadores definidos como variables privadas de esta clase (CredencialesBDExtensiones).
		/// </summary>
		/// <param name="p_uid">Cadena que define un login de base de datos </param>
		/// <returns>Credenciales de base de datos creadas a partir del uid</returns>
		public static CredencialesBD CreaCredenciales(string p_uid)
		{
			// A null, empty or unmatched uid yields null rather than an exception, so callers must
			// check the result.
			if (string.IsNullOrEmpty(p_uid))
			{
				return null;
			}

			// Patterns are tried in array order and the first match wins. The Oracle pattern
			// therefore takes any uid with a '/' before an '@': "sqlite;a/b@c" yields Oracle
			// credentials with user "sqlite;a". The sqlite and enmemoria prefixes are
			// case-sensitive.
			foreach ((Regex v_patron, Func<Match, CredencialesBD> v_instanciador) in Instanciadores)
			{
				Match v_coincidencia = v_patron.Match(p_uid);
				if (v_coincidencia.Success)
				{
					return v_instanciador(v_coincidencia);
				}
			}

			return null;
		}

		/// <summary>
		/// Instancia credenciales de base de datos Oracle a partir de un uid.
		/// Util para cadenas de la forma (Por ejemplo) 'usuario/password@localhost:1521/miservicio'.
		/// </summary>
		/// <param name="p_coincidencia">Cadena cuyo tipo fue identificado previamente y de la que se extraen las partes de los credenciales de base de datos</param>
		/// <returns>Las credenciales de base de datos construidas</returns>
		private static CredencialesBD InstanciadorCredencialesBdOracle(Match p_coincidencia)
		{
			// The user stops at the first '/', the password at the first '@' after it, and Bd
			// takes the rest. Example: "usuario/password@localhost:1521/miservicio" gives Bd
			// "localhost:1521/miservicio". An empty user or password still matches.
			return new CredencialesBD(ControladorBD.OraManagedDA,
				p_coincidencia.Groups["Bd"].Value,
				("usuario", p_coincidencia.Groups["Usuario"].Value),
				("password", p_coincidencia.Groups["Password"].Value)
			);
		}

		/// <summary>
		/// Instancia credenciales de base de datos Sqlite a partir de un uid.
		/// </summary>
		/// <param name="p_coincidencia">Cadena identificada sobre la que se desean recuper los credenciales de base de datos</param>
		/// <returns>Las credenciales de base de datos construidas</returns>
		private static CredencialesBD InstanciadorCredencialesBdSqlite(Match p_coincidencia)
		{
			return new CredencialesBD(ControladorBD.Sqlite, p_coincidencia.Groups["Bd"].Value);
		}

		/// <summary>
		/// Instancia credenciales de base de datos en memoria a partir de un uid.
		/// </summary>
		/// <param name="p_coincidencia">Cadena identificada sobre la que se desean recuper los credenciales de base de datos</param>
		/// <returns>Las credenciales de base de datos construidas</returns>
		private static CredencialesBD InstanciadorCredencialesEnMemoria(Match p_coincidencia)
		{
			return new CredencialesBD(ControladorBD.EnMemoria, p_coincidencia.Groups["Bd"].Value);
		}
	}
}
