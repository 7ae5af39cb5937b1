using System.Data.Common;

namespace Dalrazo.Bd.Servicios;

/// <summary>
/// Interface utilizada para la construcción de objetos <see cref="DbConnection"/> a través de
/// una cadena de conexión.
/// </summary>
public interface IConstructorDeConexion
{
    /// <summary>
    /// Método que permite crear un objeto <see cref="DbConnection"/> utilizando la cadena 
    /// de conexión proporcionada.
    /// </summary>
    /// <param name="p_cadenaConexion">La cadena de conexión utilizada para crear el objeto <see cref="DbConnection"/>.</param>
    /// <returns>Una referencia a el objeto <see cref="DbConnection"/> creado.</returns>
    DbConnection CreaConexion(String p_cadenaConexion);
}
