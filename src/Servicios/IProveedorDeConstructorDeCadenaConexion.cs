using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios;

/// <summary>
/// Interface para proveedores de objetos <see cref="IConstructorDeCadenaConexion"/>.
/// </summary>
public interface IProveedorDeConstructorDeCadenaConexion{
    /// <summary>
    /// Método que permite obtener una referencia a un objeto <see cref="IConstructorDeCadenaConexion"/> que generará 
    /// la cadena de conexión conforme a las especificaciones del controlador de base datos enviado como parametro.
    /// </summary>
    /// <param name="p_controlador">La constante del tipo de controlador del cual se desea obtener el 
    /// objeto <see cref="IConstructorDeCadenaConexion"/>.</param>
    /// <returns>Una referencia al objeto <see cref="IConstructorDeCadenaConexion"/> solicitado.</returns>
    IConstructorDeCadenaConexion DameConstructorDeCadenaConexion(ControladorBD p_controlador);
}
