/*
 * Tests that wire the database library through Anfitrion, the way a web host does, and check what
 * the container hands out. They cover scoped connections over a Sqlite file and per-identifier
 * connections from the Sqlite, in-memory and Oracle builders. They also cover the
 * ArgumentException from the builder providers when no builder matches, the credentials
 * registration and the effect of Quita, and CreaConexionOSalir.
 */
using System.Data;
using System.Data.Common;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Oracle.ManagedDataAccess.Client;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Servicios;
using Dalrazo.Inyecciones.Configuraciones;
using Xunit;

namespace Dalrazo.Bd.Tests;

public class ConexionTests
{
    [Fact]
    public void ConfiguraBd_DaLaConexionDelAmbitoSobreElFichero()
    {
        // GetTempFileName creates an empty file that Sqlite opens as an empty database, so both
        // scopes below work on that same file.
        string v_fichero = Path.GetTempFileName();
        using ServiceProvider v_servicios = Anfitrion.Impersonadas("sqlite;" + v_fichero);

        using (IServiceScope v_ambito = v_servicios.CreateScope())
        {
            DbConnection v_conexion = v_ambito.ServiceProvider.GetRequiredService<DbConnection>();

            // DbConnection and IDbConnection must resolve to one instance within a scope, so
            // commands through either interface share the connection.
            Assert.Same(v_conexion, v_ambito.ServiceProvider.GetRequiredService<IDbConnection>());
            Assert.Equal(v_fichero, Assert.IsType<SqliteConnection>(v_conexion).DataSource);
            Anfitrion.Ejecuta(v_conexion, "create table t (x text); insert into t values ('hola')");
        }

        // Reading 'hola' from a second scope shows that the row was written to the file and not
        // only held by the first connection.
        using (IServiceScope v_ambito = v_servicios.CreateScope())
            Assert.Equal("hola", Anfitrion.Ejecuta(v_ambito.ServiceProvider.GetRequiredService<DbConnection>(), "select x from t"));
    }

    [Fact]
    public void DameConexion_UsaElConstructorDeCadaControladorYUnaConexionPorIdentificador()
    {
        using ServiceProvider v_servicios = Anfitrion.Impersonadas("sqlite;datos.db", new()
        {
            ["memoria"] = "enmemoria;compartida",
            ["oracle"] = "scott/tiger@servidor:1521/orcl"
        });
        using IServiceScope v_ambito = v_servicios.CreateScope();
        IProveedorDeConexion v_proveedor = v_ambito.ServiceProvider.GetRequiredService<IProveedorDeConexion>();

        // The memoria identifier maps "enmemoria;compartida" to a shared-cache in-memory Sqlite
        // string whose data source is the part after the semicolon, here "compartida".
        SqliteConnectionStringBuilder v_memoria = new(Assert.IsType<SqliteConnection>(v_proveedor.DameConexion("memoria")).ConnectionString);
        Assert.Equal(("compartida", SqliteOpenMode.Memory, SqliteCacheMode.Shared), (v_memoria.DataSource, v_memoria.Mode, v_memoria.Cache));

        // The Oracle connection is only created and never opened, so no server is needed; only the
        // user and data source are compared.
        OracleConnectionStringBuilder v_oracle = new(Assert.IsType<OracleConnection>(v_proveedor.DameConexion("oracle")).ConnectionString);
        Assert.Equal(("scott", "servidor:1521/orcl"), (v_oracle.UserID, v_oracle.DataSource));

        // Asking twice for one identifier gives the same connection, while the default identifier
        // gets a different one.
        Assert.Same(v_proveedor.DameConexion("memoria"), v_proveedor.DameConexion("memoria"));
        Assert.NotSame(v_proveedor.DameConexion("memoria"), v_proveedor.DameConexion());

        // Assert.Throws matches the exact type, so an unknown identifier must fail with a plain
        // Exception carrying this message.
        Exception v_error = Assert.Throws<Exception>(() => v_proveedor.DameConexion("desconocido"));
        Assert.Equal("No se han podido obtener las credenciales de base de datos", v_error.Message);
    }

    [Fact]
    public void Proveedores_SinConstructorDelControlador_LanzanArgumentException()
    {
        // The in-memory builder derives from the Sqlite one, so the array holds both, yet neither
        // is marked for OraManagedDA.
        ConstructorDeConexionSqlite[] v_constructores = [new ConstructorDeConexionSqlite(), new ConstructorDeConexionEnMemoria()];

        Assert.Throws<ArgumentException>(() => new ProveedorDeConstructorDeCadenaConexion(v_constructores).DameConstructorDeCadenaConexion(ControladorBD.OraManagedDA));
        Assert.Throws<ArgumentException>(() => new ProveedorDeConstructorDeConexion(v_constructores).DameConstructorDeConexion(ControladorBD.OraManagedDA));
    }

    [Fact]
    public void ConfiguraBd_RegistraLasCredencialesConElCicloDelProveedor_YNadaTrasQuita()
    {
        ServiceCollection v_servicios = new();
        ProveedorDeOpcionesDeInyeccion v_opciones = new();
        v_opciones.Bd().Usa<ProveedorDeConexion>(p_opciones => p_opciones.UsaCredenciales<ConstructorDeCredencialesBDImpersonadas>());

        v_servicios.ConfiguraBd(v_opciones);
        // Single also fails if the credentials builder is registered more than once.
        Assert.Equal(ServiceLifetime.Scoped, v_servicios.Single(p_registro => p_registro.ServiceType == typeof(IConstructorDeCredencialesBD)).Lifetime);

        ServiceCollection v_sinBd = new();
        // After Quita, the same options must make ConfiguraBd add nothing to a fresh collection.
        v_opciones.Bd().Quita();
        v_sinBd.ConfiguraBd(v_opciones);
        Assert.Empty(v_sinBd);
    }

    [Fact]
    public void CreaConexionOSalir_DaLaConexionDelConstructor()
    {
        Assert.IsType<SqliteConnection>(new ConstructorDeConexionSqlite().CreaConexionOSalir("Data Source=datos.db"));
    }
}
