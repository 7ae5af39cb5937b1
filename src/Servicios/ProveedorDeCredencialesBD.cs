using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Proveedor de credenciales de base de datos que las pide al constructor de credenciales registrado.
	/// </summary>
	public class ProveedorDeCredencialesBD : IProveedorDeCredencialesBD
	{
		/// <summary>
		/// Constructor de credenciales de base de datos.
		/// </summary>
		private readonly IConstructorDeCredencialesBD constructorDeCredenciales;

		/// <summary>
		/// Construye una instancia de ProveedorDeCredencialesBD.
		/// </summary>
		/// <param name="p_constructorDeCredenciales">Constructor de credenciales de base de datos.</param>
		public ProveedorDeCredencialesBD(IConstructorDeCredencialesBD p_constructorDeCredenciales)
		{
			constructorDeCredenciales = p_constructorDeCredenciales;
		}

		/// <inheritdoc />
		public CredencialesBD DameCredencialesBD(string p_identificador)
			=> constructorDeCredenciales.DameCredencialesBD(p_identificador);
	}
}
