/*
 * Tests credentials taken from a sid request header. Sids are issued with EmiteSid from key=value
 * pairs, a shared key and an issue time, and the header builder turns the SPYBD value of a valid
 * sid into database credentials. One test goes through the service container and checks that the
 * scoped DbConnection is an Oracle connection built from those credentials. The others check that
 * expired, wrongly keyed or SPYBD-less sids and unknown identifiers give null, and that a request
 * without the header throws.
 */
using System.Data.Common;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Oracle.ManagedDataAccess.Client;
using Dalrazo.Bd.Configuraciones;
using Dalrazo.Bd.Modelos;
using Dalrazo.Bd.Servicios;
using Dalrazo.Bd.Stubs;
using Xunit;

namespace Dalrazo.Bd.Tests;

public class SidTests
{
    private const string Llave = "llave compartida";

    /// <summary>
    /// Works with the sid issued 61 seconds in the past below, which this duration of 60 must
    /// reject as expired.
    /// </summary>
    private static readonly OpcionesDeSid Opciones = new() { DuracionSid = 60, LlaveSid = Llave };

    /// <summary>
    /// Un accesor cuyo contexto lleva en la cabecera sid el valor dado, o ninguna cabecera si es null.
    /// </summary>
    private static IHttpContextAccessor Accesor(string p_sid)
    {
        DefaultHttpContext v_contexto = new();
        // A null sid leaves the header out entirely, which is how the missing-header test gets its
        // exception.
        if (p_sid != null) v_contexto.Request.Headers["sid"] = p_sid;

        return new HttpContextAccessor { HttpContext = v_contexto };
    }

    /// <summary>
    /// Credenciales del identificador dado, para una petición con el sid dado.
    /// </summary>
    private static CredencialesBD Credenciales(string p_sid, string p_identificador = null)
        => new ConstructorDeCredencialesBDDeSidDeCabecera(Accesor(p_sid), Options.Create(Opciones)).DameCredencialesBD(p_identificador);

    [Fact]
    public void ConfiguraBd_ConCredencialesDelSid_DaLaConexionDeSuSpybd()
    {
        // Un valor del sid no puede llevar ';', así que SPYBD lleva un uid Oracle.
        string v_sid = ServicioDeInicioDeSesion.EmiteSid("SPYBD=ana/secreto@servidor/orcl;USUARIO=ana", Llave, DateTimeOffset.UtcNow);
        using ServiceProvider v_servicios = Anfitrion.Crea<ConstructorDeCredencialesBDDeSidDeCabecera>(p_servicios => p_servicios.Configure<OpcionesDeSid>(p_opciones =>
        {
            p_opciones.DuracionSid = Opciones.DuracionSid;
            p_opciones.LlaveSid = Opciones.LlaveSid;
        }));
        // The context is set on the accessor resolved from the container, so the scoped builder
        // sees the sid header.
        v_servicios.GetRequiredService<IHttpContextAccessor>().HttpContext = Accesor(v_sid).HttpContext;

        using IServiceScope v_ambito = v_servicios.CreateScope();
        OracleConnectionStringBuilder v_cadena = new(Assert.IsType<OracleConnection>(v_ambito.ServiceProvider.GetRequiredService<DbConnection>()).ConnectionString);

        // The SPYBD value ana/secreto@servidor/orcl becomes user ana and data source servidor/orcl
        // in the Oracle connection string.
        Assert.Equal(("ana", "servidor/orcl"), (v_cadena.UserID, v_cadena.DataSource));
    }

    [Fact]
    public void DameCredencialesBD_SidNoValido_DaNull()
    {
        string v_caducado = ServicioDeInicioDeSesion.EmiteSid("SPYBD=ana/secreto@orcl", Llave, DateTimeOffset.UtcNow.AddSeconds(-61));
        string v_otraLlave = ServicioDeInicioDeSesion.EmiteSid("SPYBD=ana/secreto@orcl", "otra llave", DateTimeOffset.UtcNow);
        string v_sinSpybd = ServicioDeInicioDeSesion.EmiteSid("USUARIO=ana", Llave, DateTimeOffset.UtcNow);
        string v_bueno = ServicioDeInicioDeSesion.EmiteSid("SPYBD=ana/secreto@orcl", Llave, DateTimeOffset.UtcNow);

        Assert.Null(Credenciales(v_caducado));
        Assert.Null(Credenciales(v_otraLlave));
        Assert.Null(Credenciales(v_sinSpybd));
        // Even a valid sid gives null for an identifier other than the default one.
        Assert.Null(Credenciales(v_bueno, "otro"));
        Assert.Equal("orcl", Credenciales(v_bueno).Bd);
    }

    [Fact]
    public void DameCredencialesBD_SinCabeceraSid_LanzaInvalidOperationException()
    {
        Assert.Throws<InvalidOperationException>(() => Credenciales(null));
    }
}
