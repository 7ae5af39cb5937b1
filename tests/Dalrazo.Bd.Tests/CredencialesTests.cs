/*
 * Checks that a uid string becomes database credentials according to its form:
 * user/password@database gives Oracle credentials, while the "sqlite;" and "enmemoria;" prefixes
 * give their controller with the rest as the database. Also checks that the impersonated builder
 * takes the default uid from its options, or a named uid from the Uids map.
 */
using Microsoft.Extensions.Options;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Servicios;
using Dalrazo.Bd.Utilidades;
using Xunit;

namespace Dalrazo.Bd.Tests;

public class CredencialesTests
{
    [Fact]
    public void CreaCredenciales_DistingueCadaTipoDeUid()
    {
        // The string is expected to split at '/' and '@' into user scott, password tiger and
        // database localhost:1521/orcl.
        CredencialesBD v_oracle = CredencialesBDExtensiones.CreaCredenciales("scott/tiger@localhost:1521/orcl");
        Assert.Equal((ControladorBD.OraManagedDA, "localhost:1521/orcl", "scott", "tiger"), (v_oracle.Controlador, v_oracle.Bd, v_oracle["usuario"], v_oracle["password"]));

        CredencialesBD v_sqlite = CredencialesBDExtensiones.CreaCredenciales("sqlite;datos.db");
        Assert.Equal((ControladorBD.Sqlite, "datos.db"), (v_sqlite.Controlador, v_sqlite.Bd));

        CredencialesBD v_enMemoria = CredencialesBDExtensiones.CreaCredenciales("enmemoria;notas");
        Assert.Equal((ControladorBD.EnMemoria, "notas"), (v_enMemoria.Controlador, v_enMemoria.Bd));

        // Both an empty string and an unrecognised prefix give null rather than an exception.
        Assert.Null(CredencialesBDExtensiones.CreaCredenciales(""));
        Assert.Null(CredencialesBDExtensiones.CreaCredenciales("postgres;datos"));
    }

    [Fact]
    public void Impersonadas_DanElUidPorDefectoOElDeSuIdentificador()
    {
        IConstructorDeCredencialesBD v_constructor = new ConstructorDeCredencialesBDImpersonadas(Options.Create(new OpcionesDeCredencialesBDImpersonadas
        {
            Uid = "sqlite;datos.db",
            Uids = { ["informes"] = "enmemoria;informes" }
        }));

        Assert.Equal("datos.db", v_constructor.DameCredencialesBD().Bd);
        Assert.Equal(ControladorBD.EnMemoria, v_constructor.DameCredencialesBD("informes").Controlador);
        // An identifier missing from Uids gives null instead of falling back to the default uid.
        Assert.Null(v_constructor.DameCredencialesBD("otro"));
    }
}
