namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Proveedor de unidades de trabajo sobre las conexiones del proveedor de conexiones.
	/// </summary>
	public class ProveedorDeUnidadesDeTrabajo : IProveedorDeUnidadesDeTrabajo
	{
		/// <summary>
		/// Proveedor de conexiones.
		/// </summary>
		private readonly IProveedorDeConexion proveedorDeConexion;

		/// <summary>
		/// Construye una instancia de ProveedorDeUnidadesDeTrabajo.
		/// </summary>
		/// <param name="p_proveedorDeConexion">Proveedor de conexiones.</param>
		public ProveedorDeUnidadesDeTrabajo(IProveedorDeConexion p_proveedorDeConexion)
		{
			proveedorDeConexion = p_proveedorDeConexion;
		}

		/// <inheritdoc />
		public IUnidadDeTrabajo DameUnidadDeTrabajo(string p_identificadorDeConexion)
			=> new UnidadDeTrabajo(proveedorDeConexion.DameConexion(p_identificadorDeConexion));
	}
}
