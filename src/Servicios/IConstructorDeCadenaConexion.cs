using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Servicios;

/// <summary>
/// Constructor de cadenas de conexión.
/// </summary>
public interface IConstructorDeCadenaConexion
{
    /// <summary>
    /// Crea la cadena de conexión.
    /// </summary>
    /// <param name="p_credenciales">Credenciales.</param>
    string CreaCadenaConexion(CredencialesBD p_credenciales);
}
