using Dalrazo.Bd.Atributos;
using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Proveedor que elige, entre los constructores de cadenas de conexión registrados, el marcado con el controlador pedido.
	/// </summary>
	public class ProveedorDeConstructorDeCadenaConexion : IProveedorDeConstructorDeCadenaConexion
	{
		/// <summary>
		/// Constructores de cadenas de conexión registrados.
		/// </summary>
		private readonly IEnumerable<IConstructorDeCadenaConexion> constructores;

		/// <summary>
		/// Construye una instancia de ProveedorDeConstructorDeCadenaConexion.
		/// </summary>
		/// <param name="p_constructores">Constructores de cadenas de conexión registrados.</param>
		public ProveedorDeConstructorDeCadenaConexion(IEnumerable<IConstructorDeCadenaConexion> p_constructores)
		{
			constructores = p_constructores;
		}

		/// <inheritdoc />
		/// <exception cref="ArgumentException">Ningún constructor registrado es del controlador dado.</exception>
		public IConstructorDeCadenaConexion DameConstructorDeCadenaConexion(ControladorBD p_controlador)
			=> ControladorBdAttribute.Elige(constructores, p_controlador);
	}
}
