namespace Dalrazo.Bd.Configuraciones;

/// <summary>
/// Opciones de credenciales de base de datos impersonadas, leídas de la configuración.
/// </summary>
public class OpcionesDeCredencialesBDImpersonadas {
    /// <summary>
    /// Uid por defecto.
    /// </summary>
    public string Uid {get; set;}

    /// <summary>
    /// Uids por identificador.
    /// </summary>
    public Dictionary<string, string> Uids {get; set;} = new();
}
