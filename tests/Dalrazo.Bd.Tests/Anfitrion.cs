using System.Data;
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;

namespace Dalrazo.Bd.Tests;

/// <summary>
/// Une la biblioteca como lo hace un anfitrión web.
/// </summary>
internal static class Anfitrion
{
    /// <summary>
    /// Servicios con el constructor de credenciales dado, los constructores de los tres controladores y las unidades de trabajo.
    /// </summary>
    public static ServiceProvider Crea<TCredenciales>(Action<IServiceCollection> p_configura)
        where TCredenciales : class, IConstructorDeCredencialesBD
    {
        ServiceCollection v_servicios = new();
        v_servicios.AddHttpContextAccessor();
        p_configura(v_servicios);

        ProveedorDeOpcionesDeInyeccion v_opciones = new();
        v_opciones.Bd().Usa<ProveedorDeConexion>(p_opciones => p_opciones.UsaCredenciales<TCredenciales>()
            .UsaCadenaConexion<ConstructorDeConexionOracle>().UsaConexion<ConstructorDeConexionOracle>()
            .UsaCadenaConexion<ConstructorDeConexionSqlite>().UsaConexion<ConstructorDeConexionSqlite>()
            .UsaCadenaConexion<ConstructorDeConexionEnMemoria>().UsaConexion<ConstructorDeConexionEnMemoria>());
        v_opciones.UnidadesDeTrabajo().Usa<ProveedorDeUnidadesDeTrabajo>();

        v_servicios.ConfiguraBd(v_opciones);
        v_servicios.ConfiguraUnidadesDeTrabajo(v_opciones);

        return v_servicios.BuildServiceProvider();
    }

    /// <summary>
    /// Servicios con credenciales impersonadas: el uid por defecto y los uids por identificador.
    /// </summary>
    public static ServiceProvider Impersonadas(string p_uid, Dictionary<string, string> p_uids = null)
        => Crea<ConstructorDeCredencialesBDImpersonadas>(p_servicios => p_servicios.Configure<OpcionesDeCredencialesBDImpersonadas>(p_opciones =>
        {
            p_opciones.Uid = p_uid;
            p_opciones.Uids = p_uids ?? new();
        }));

    /// <summary>
    /// Ejecuta el sql dado, abriendo antes la conexión si está cerrada, y devuelve su primer valor.
    /// </summary>
    public static object Ejecuta(IDbConnection p_conexion, string p_sql, IDbTransaction p_transaccion = null)
    {
        if (p_conexion.State == ConnectionState.Closed) p_conexion.Open();

        using IDbCommand v_comando = p_conexion.CreateCommand();
        v_comando.CommandText = p_sql;
        v_comando.Transaction = p_transaccion;

        return v_comando.ExecuteScalar();
    }
}
