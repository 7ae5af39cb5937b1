/*
 * Hosts a small notes API that reads impersonated database credentials from the
 * CredencialesBDImpersonadas configuration section and builds Sqlite connection strings and
 * connections. Each request receives an IUnidadDeTrabajo from the container. Both endpoints run
 * their work through its Ejecuta, and each command first ensures the notas table exists on the
 * unit's transaction before running its own SQL.
 */
using System.Data;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;

WebApplicationBuilder v_constructor = WebApplication.CreateBuilder(args);

v_constructor.Services.AddHttpContextAccessor();
v_constructor.Services.Configure<OpcionesDeCredencialesBDImpersonadas>(v_constructor.Configuration.GetSection("CredencialesBDImpersonadas"));

ProveedorDeOpcionesDeInyeccion v_opciones = new();
v_opciones.Bd().Usa<ProveedorDeConexion>(p_opciones => p_opciones.UsaCredenciales<ConstructorDeCredencialesBDImpersonadas>()
    .UsaCadenaConexion<ConstructorDeConexionSqlite>()
    .UsaConexion<ConstructorDeConexionSqlite>());
v_opciones.UnidadesDeTrabajo().Usa<ProveedorDeUnidadesDeTrabajo>();
v_constructor.Services.ConfiguraBd(v_opciones);
v_constructor.Services.ConfiguraUnidadesDeTrabajo(v_opciones);

WebApplication v_aplicacion = v_constructor.Build();

// Crea la tabla si falta y devuelve un comando dentro de la transacción de la unidad.
static IDbCommand Comando(IUnidadDeTrabajo p_unidad, string p_sql)
{
    IDbCommand v_comando = p_unidad.Transaccion.Connection.CreateCommand();
    // The command must carry the unit's transaction, because Microsoft.Data.Sqlite rejects
    // commands on a connection that has a pending transaction they are not enlisted in.
    v_comando.Transaction = p_unidad.Transaccion;
    v_comando.CommandText = "create table if not exists notas (texto text not null)";
    // Running the create statement on every call lets either endpoint be the first one hit; the
    // same command object is then reused for the caller's SQL.
    v_comando.ExecuteNonQuery();
    v_comando.CommandText = p_sql;
    return v_comando;
}

v_aplicacion.MapPost("/notas", (string texto, IUnidadDeTrabajo p_unidad) => p_unidad.Ejecuta(() =>
{
    using IDbCommand v_comando = Comando(p_unidad, "insert into notas (texto) values (@texto)");
    // The note text is bound as a parameter rather than spliced into the SQL string.
    IDbDataParameter v_texto = v_comando.CreateParameter();
    v_texto.ParameterName = "@texto";
    v_texto.Value = texto;
    v_comando.Parameters.Add(v_texto);
    v_comando.ExecuteNonQuery();
    return Results.Created();
}));

// Ordering by rowid returns notes in the order SQLite assigned their row ids.
v_aplicacion.MapGet("/notas", (IUnidadDeTrabajo p_unidad) => p_unidad.Ejecuta(() =>
{
    using IDbCommand v_comando = Comando(p_unidad, "select texto from notas order by rowid");
    using IDataReader v_lector = v_comando.ExecuteReader();
    List<string> v_notas = new();
    while (v_lector.Read()) v_notas.Add(v_lector.GetString(0));
    return v_notas;
}));

v_aplicacion.Run();
