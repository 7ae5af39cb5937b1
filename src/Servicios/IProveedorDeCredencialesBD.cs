using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Define el contrato de un proveedor de credenciales de base de datos.
    /// </summary>
    public interface IProveedorDeCredencialesBD
    {
        /// <summary>
        /// Devuelve las credenciales de base de datos a partir de la identificación sobre la que se desea trabajar.
        /// </summary>
        /// <param name="p_identificador">Identificación del tipo de credenciales que se desean obtener.</param>
        /// <returns>Las credenciales de base de datos</returns>
        CredencialesBD DameCredencialesBD(string p_identificador);
        
        /// <summary>
        /// Devuelve las credenciales de base de datos.
        /// </summary>
        /// <returns>Las credenciales de base de datos</returns>
        public CredencialesBD DameCredencialesBD()
	        => DameCredencialesBD(default);
    }
}
