namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Define el contrato de un proveedor de unidades de trabajo.
    /// </summary>
    public interface IProveedorDeUnidadesDeTrabajo
    {
        /// <summary>
        /// Devuelve la unidad de trabajo a partir de la identificación sobre la que se desea trabajar.
        /// </summary>
        /// <param name="p_identificadorDeConexion">Identificación de la unidad de trabajo que se desean obtener</param>
        /// <returns>La unidad de trabajo</returns>
        IUnidadDeTrabajo DameUnidadDeTrabajo(string p_identificadorDeConexion);
        
        /// <summary>
        /// Devuelve la unidad de trabajo.
        /// </summary>
        /// <returns>La unidad de trabajo</returns>
        public IUnidadDeTrabajo DameUnidadDeTrabajo()
	        => DameUnidadDeTrabajo(default);
    }
}
