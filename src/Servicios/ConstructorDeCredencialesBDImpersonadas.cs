using System;
using Microsoft.Extensions.Options;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Utilidades;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Servicio de credenciales de base de datos impersonadas a partir de las opciones de configuración.
	/// </summary>
	public class ConstructorDeCredencialesBDImpersonadas: IConstructorDeCredencialesBD
	{
		/// <summary>
		/// Opciones de credenciales de base de datos impersonadas.
		/// </summary>
		private readonly OpcionesDeCredencialesBDImpersonadas opcionesDeCredencialesImpersonadas;
		
		
		/// <summary>
		/// Constructor de construcor de credenciales de base de datos impersonadas.
		/// </summary>
		/// <param name="p_opcionesDeCredencialesImpersonadas">Opciones de credenciales de base de datos impersonadas.</param>
		public ConstructorDeCredencialesBDImpersonadas(IOptions<OpcionesDeCredencialesBDImpersonadas> p_opcionesDeCredencialesImpersonadas)
		{
			opcionesDeCredencialesImpersonadas = p_opcionesDeCredencialesImpersonadas.Value;
		}


		/// <summary>
		/// Devuelve las credenciales de base de datos a partir de la opciones de credenciales de base de datos impersonadas y la identificación sobre la que se desea trabajar.
		/// </summary>
		/// <param name="p_identificador">Identificación del tipo de credenciales que se desean obtener a partir de las opciones pasadas por parámetro.</param>
		/// <returns>Las credenciales de base de datos</returns>
		public CredencialesBD DameCredencialesBD(string p_identificador)
		{
			// A null or empty identifier selects the single default Uid. Any other identifier must
			// be a key in Uids.
			if (String.IsNullOrEmpty(p_identificador))
				return CredencialesBDExtensiones.CreaCredenciales(opcionesDeCredencialesImpersonadas.Uid);
			
			// An unknown identifier and a uid that matches no pattern both give null rather than
			// an exception.
			if (!opcionesDeCredencialesImpersonadas.Uids.TryGetValue(p_identificador, out string v_uid)) return null;

			return CredencialesBDExtensiones.CreaCredenciales(v_uid);
		}
	}
}
