using Dalrazo.Bd.Atributos;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Proveedor que elige, entre los constructores de conexiones registrados, el marcado con el controlador pedido.
	/// </summary>
	public class ProveedorDeConstructorDeConexion : IProveedorDeConstructorDeConexion
	{
		/// <summary>
		/// Constructores de conexiones registrados.
		/// </summary>
		private readonly IEnumerable<IConstructorDeConexion> constructores;

		/// <summary>
		/// Construye una instancia de ProveedorDeConstructorDeConexion.
		/// </summary>
		/// <param name="p_constructores">Constructores de conexiones registrados.</param>
		public ProveedorDeConstructorDeConexion(IEnumerable<IConstructorDeConexion> p_constructores)
		{
			constructores = p_constructores;
		}

		/// <inheritdoc />
		public IConstructorDeConexion DameConstructorDeConexion(ControladorBD p_controlador)
			=> ControladorBdAttribute.Elige(constructores, p_controlador);
	}
}
