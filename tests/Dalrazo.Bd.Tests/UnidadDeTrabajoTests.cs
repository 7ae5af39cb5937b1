/*
 * Tests the unit of work against a temporary SQLite file. Each unit runs a delegate inside a
 * transaction, which commits when the delegate returns and rolls back when it throws. Row counts
 * are read through a separate connection, so only committed rows are seen. The synchronous test
 * also checks that a nested Ejecuta joins the outer transaction, and that Transaccion throws when
 * no unit is running.
 */
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Bd.Servicios;
using Xunit;

namespace Dalrazo.Bd.Tests;

public class UnidadDeTrabajoTests
{
    /// <summary>
    /// Each test instance gets a fresh temporary file, so table t does not yet exist when a test
    /// starts.
    /// </summary>
    private readonly string fichero = Path.GetTempFileName();

    /// <summary>
    /// Número de filas de la tabla, vistas desde otra conexión.
    /// </summary>
    private long Filas()
    {
        using SqliteConnection v_conexion = new("Data Source=" + fichero);
        return (long)Anfitrion.Ejecuta(v_conexion, "select count(*) from t");
    }

    /// <summary>
    /// Inserta una fila dentro de la transacción de la unidad.
    /// </summary>
    private static void Inserta(IUnidadDeTrabajo p_unidad)
        => Anfitrion.Ejecuta(p_unidad.Transaccion.Connection, "insert into t values (1)", p_unidad.Transaccion);

    [Fact]
    public void Ejecuta_ValidaDescartaYAnidaEnLaTransaccionExterior()
    {
        using ServiceProvider v_servicios = Anfitrion.Impersonadas("sqlite;" + fichero);
        using IServiceScope v_ambito = v_servicios.CreateScope();
        IUnidadDeTrabajo v_unidad = v_ambito.ServiceProvider.GetRequiredService<IUnidadDeTrabajo>();

        v_unidad.Ejecuta(() =>
        {
            Anfitrion.Ejecuta(v_unidad.Transaccion.Connection, "create table t (x int)", v_unidad.Transaccion);
            Inserta(v_unidad);
        });
        // The work was committed: the table and its one row are visible from another connection.
        Assert.Equal(1, Filas());

        Assert.Throws<TimeoutException>(() => v_unidad.Ejecuta(() =>
        {
            // The nested call returns its delegate's value, 7, and shares the outer transaction.
            Assert.Equal(7, v_unidad.Ejecuta(() =>
            {
                Inserta(v_unidad);
                return 7;
            }));
            throw new TimeoutException();
        }));
        // The count is still 1 because the outer TimeoutException also rolled back the nested
        // insert, and the exception reached the caller unchanged.
        Assert.Equal(1, Filas());

        // Outside any Ejecuta call there is no transaction, and reading Transaccion throws.
        Assert.Throws<InvalidOperationException>(() => v_unidad.Transaccion);
    }

    [Fact]
    public async Task EjecutaAsync_ValidaYDescarta()
    {
        using ServiceProvider v_servicios = Anfitrion.Impersonadas("sqlite;" + fichero);
        using IServiceScope v_ambito = v_servicios.CreateScope();
        IUnidadDeTrabajo v_unidad = v_ambito.ServiceProvider.GetRequiredService<IUnidadDeTrabajo>();

        Assert.Equal(1, await v_unidad.EjecutaAsync(async () =>
        {
            // Yielding first makes the delegate continue asynchronously, so the transaction must
            // still be available after the await.
            await Task.Yield();
            Anfitrion.Ejecuta(v_unidad.Transaccion.Connection, "create table t (x int)", v_unidad.Transaccion);
            Inserta(v_unidad);
            return 1;
        }));
        Assert.Equal(1, Filas());

        await Assert.ThrowsAsync<TimeoutException>(() => v_unidad.EjecutaAsync(async () =>
        {
            await Task.Yield();
            Inserta(v_unidad);
            throw new TimeoutException();
        }));
        Assert.Equal(1, Filas());
    }
}
