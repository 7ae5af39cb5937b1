using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Utilidades;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Servicio de credenciales de base de datos a partir de una cabnecera con el sid.
	/// </summary>
	public class ConstructorDeCredencialesBDDeSidDeCabecera: IConstructorDeCredencialesBD
	{
		/// <summary>
		/// Nombre de la cabecera con el sid.
		/// </summary>
		private const string CabeceraSid = "sid";

		/// <summary>
		/// Accesor al contexto http de la petición.
		/// </summary>
		private readonly IHttpContextAccessor accesorAlContextoHttp;

		/// <summary>
		/// Opciones de sid.
		/// </summary>
		private readonly OpcionesDeSid opcionesDeSid;


		/// <summary>
		/// Constructor de construcor de credenciales de base de datos a partir de un sid de cabecera.
		/// </summary>
		/// <param name="p_accesorAlContextoHttp">Acceso al contexto http de la petición.</param>
		/// <param name="p_opcionesDeSid">Opciones de sid.</param>
		public ConstructorDeCredencialesBDDeSidDeCabecera(IHttpContextAccessor p_accesorAlContextoHttp, IOptions<OpcionesDeSid> p_opcionesDeSid)
		{
			accesorAlContextoHttp = p_accesorAlContextoHttp;
			opcionesDeSid = p_opcionesDeSid.Value;
		}


		/// <summary>
		/// Devuelve las credenciales de base de datos a partir de la cabecera del sid y la identificación sobre la que se desea trabajar.
		/// </summary>
		/// <param name="p_identificador">Identificación del tipo de credenciales que se desean obtener a partir del valor de la cabecera del sid.</param>
		/// <returns>Las credenciales de base de datos</returns>
		public CredencialesBD DameCredencialesBD(string p_identificador)
		{
			// Only the default identifier is served: any non-empty p_identificador returns null
			// without reading the header.
			if (!String.IsNullOrEmpty(p_identificador)) return null;

			// This call sits outside the try, so a missing or valueless sid header throws
			// InvalidOperationException instead of yielding null.
			Sid v_sid = DameSid();

			IDictionary<string, object> v_diccionario;

			try
			{
				// Values cannot contain ';'. Keys are case-insensitive. A duplicate key, such as
				// two bare numbers in "1;2" that both land under key "", makes ToDictionary throw,
				// and the method then returns null.
				v_diccionario = v_sid.Cadena.Split(';')
						.Select(p_elemento => TratarElementoCadena(p_elemento)).Where(p_elemento => p_elemento.Value != null)
						.ToDictionary(p_elemento => p_elemento.Key, p_elemento => p_elemento.Value, comparer: StringComparer.OrdinalIgnoreCase);
			}
			catch
			{
				return null;
			}

			// SPYBD must stay text. "SPYBD=123" is stored as an int, so the as-cast gives null and
			// CreaCredenciales returns null.
			if (!v_diccionario.TryGetValue("SPYBD", out object v_controlador)) return null;

			return CredencialesBDExtensiones.CreaCredenciales(v_controlador as string);
		}

		/// <summary>
		/// Trata una parte de la cadena sid, recogiendo la propiedad (nombre) y su valor asociado en un KeyValuePair de tipo string y objeto
		/// </summary>
		/// <param name="p_elemento">La parte de la cadena a tratar.</param>
		/// <returns>Un KeyValuePair de tipo string y objeto que define la parte de la cadena tratada.</returns>
		private static KeyValuePair<string, object> TratarElementoCadena(string p_elemento)
		{
			string v_propiedad;
			string v_valor;

			// The split is at the first '=', so any later '=' stays in the value. "=x" gives an
			// empty key.
			int v_posicionIgual = p_elemento.IndexOf('=');
			if (v_posicionIgual == -1)
			{
				v_propiedad = p_elemento;
				v_valor = null;
			}
			else if (v_posicionIgual == 0)
			{
				v_propiedad = "";
				v_valor = v_posicionIgual < p_elemento.Length - 1 ? p_elemento.Substring(1) : null;
			}
			else if (v_posicionIgual == p_elemento.Length - 1)
			{
				v_propiedad = p_elemento.Substring(0, v_posicionIgual);
				v_valor = null;
			}
			else
			{
				v_propiedad = p_elemento.Substring(0, v_posicionIgual);
				v_valor = p_elemento.Substring(v_posicionIgual + 1);
			}

			// A key without a value becomes a bare value under key "" when it parses as non-text
			// ("42", "true") or is not an identifier ("a-b"). An identifier such as "flag" or
			// "flag=" keeps its key with a null value, and the caller drops it.
			if (!String.IsNullOrEmpty(v_propiedad) && v_valor == null)
			{
				if (!(ObtenerValor(v_propiedad) is string))
				{
					v_valor = v_propiedad;
					v_propiedad = "";
				}
				else if (!(char.IsLetter(v_propiedad[0]) && v_propiedad.Skip(1).All(p_caracter => char.IsLetterOrDigit(p_caracter))))
				{
					v_valor = v_propiedad;
					v_propiedad = "";
				}
			}

			if (v_valor == null)
			{
				return new(v_propiedad, null);
			}

			return new(v_propiedad, ObtenerValor(v_valor));
		}

		/// <summary>
		/// Trata un valor de partes de la cadena sid, recogiendo el valor en un tipo correcto según el valor obtenido, su dato crudo y texto.
		/// </summary>
		/// <param name="p_textoValor">El texto del valor a tratar.</param>
		/// <returns>Dato crudo del valor tratado.</returns>
		private static object ObtenerValor(string p_textoValor)
		{
			// Order matters: int is tried before double, so "5" becomes an int, and bool and
			// DateTime are tried only after the numbers. All parses use the current culture, so
			// numbers and dates depend on the server's settings.
			if (int.TryParse(p_textoValor, out var v_numeroEntero))
			{
				return v_numeroEntero;
			}
			
			if (double.TryParse(p_textoValor, out var v_numeroFlotante))
			{
				return v_numeroFlotante;
			}
			
			if (bool.TryParse(p_textoValor, out var v_booleano))
			{
				return v_booleano;
			}
			
			if (DateTime.TryParse(p_textoValor, out var v_fecha))
			{
				return v_fecha;
			}

			return p_textoValor;
		}

		/// <summary>
		/// Devuelve el valor del sid a un valor de la cabecera.
		/// </summary>
		/// <returns>El sid construido a partir del valor de la cabecera.</returns>
		private Sid DameSid()
		{
			// Only the first value of the sid header is used. The Sid is built with the configured
			// duration and key.
			if (!accesorAlContextoHttp.HttpContext.Request.Headers.TryGetValue(CabeceraSid, out var v_valores))
			{
				Trace.WriteLine("Error: No hay sid en la cabecera");
				throw new InvalidOperationException("No hay sid en la cabecera");
			}

			string v_valor = v_valores.FirstOrDefault();

			if (v_valor == null)
			{
				Trace.WriteLine("Error: No hay valores para el sid");
				throw new InvalidOperationException("No hay valores para el sid");
			}

			return new(v_valor, opcionesDeSid.DuracionSid, opcionesDeSid.LlaveSid);
		}
	}
}
