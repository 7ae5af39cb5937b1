using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios;
/// <summary>
/// Interface utilizada para proveedores de instancias de <see cref="IConstructorDeConexion"/>.
/// </summary>
public interface IProveedorDeConstructorDeConexion{
    /// <summary>
    /// Método que permite obtener una referencia a un objeto <see cref="IConstructorDeConexion"/> dependiendo de los
    /// mecanismos que implementará la interfaz proveedora. El método requiere la constante del tipo de controlador de
    /// base datos de interes, esto con la finalidad de que no se utilice un controlador de base de datos que pueda no ser
    /// funcional.
    /// </summary>
    /// <param name="p_controlador">Una constante del tipo <see cref="ControladorBD"/>.</param>
    /// <returns>Una referencia a el objeto del tipo <see cref="IConstructorDeConexion"/> o la excepción <see cref="ArgumentException"/> en caso de 
    /// que el controlador de base de datos proporcionado como parámetro de entrada no esté entre los constructores registrados.</returns>
    IConstructorDeConexion DameConstructorDeConexion(ControladorBD p_controlador);
}
