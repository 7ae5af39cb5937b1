namespace Dalrazo.Bd.Modelos;

/// <summary>
/// Credenciales de base de datos.
/// </summary>
public class CredencialesBD
{
    /// <summary>
    /// Valores con nombre de las credenciales, como "usuario" y "password".
    /// </summary>
    private readonly Dictionary<string, string> valores;

    /// <summary>
    /// Controlador de BD de las credenciales.
    /// </summary>
    public ControladorBD Controlador { get; }

    /// <summary>
    /// Base de datos.
    /// </summary>
    public string Bd { get; }

    /// <summary>
    /// Devuelve el valor con el nombre dado, o null si no lo hay.
    /// </summary>
    /// <param name="p_nombre">Nombre del valor.</param>
    public string this[string p_nombre] => valores.GetValueOrDefault(p_nombre);

    /// <summary>
    /// Construye unas credenciales de base de datos.
    /// </summary>
    /// <param name="p_controlador">Controlador de BD.</param>
    /// <param name="p_bd">Base de datos.</param>
    /// <param name="p_valores">Valores con nombre.</param>
    public CredencialesBD(ControladorBD p_controlador, string p_bd, params (string Nombre, string Valor)[] p_valores)
    {
        Controlador = p_controlador;
        Bd = p_bd;
        valores = p_valores.ToDictionary(p_valor => p_valor.Nombre, p_valor => p_valor.Valor);
    }
}
