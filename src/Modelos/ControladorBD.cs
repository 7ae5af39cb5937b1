namespace Dalrazo.Bd.Modelos;

/// <summary>
/// Controlador de BD.
/// </summary>
public enum ControladorBD
{
    /// <inheritdoc cref="Oracle.ManagedDataAccess.Client.OracleConnection"/>
    OraManagedDA = 0,

    /// <inheritdoc cref="Microsoft.Data.Sqlite.SqliteConnection"/>
    Sqlite = 1,

    /// <inheritdoc cref="Microsoft.Data.Sqlite.SqliteConnection"/>
    EnMemoria = 2,
}
