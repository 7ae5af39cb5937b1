/*
 * Tests the Escucha listener for dbms_alert signals. One fixture connection listens while a second
 * one signals, and alerts arrive in a blocking collection that the test thread drains with a
 * timeout. Every test subscribes through EmpiezaAEscuchar, which waits for the subscription
 * callback before returning, and then ends listening with the shared cancellation source. The
 * tests check delivery of each alert, closing and deregistering on cancel, closing a broken
 * connection while listening carries on, and tracing a failed open without retrying at once.
 */
using System.Collections.Concurrent;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using Dalrazo.Bd.Stubs;
using Dalrazo.Bd.Utilidades;
using Xunit;

namespace Dalrazo.Bd.Tests;

public class EscuchaTests
{
    /// <summary>
    /// This is a ConexionRota so the broken-connection test can break it after subscribing; until
    /// Rota is set it behaves like a normal connection.
    /// </summary>
    private readonly ConexionRota escucha = new();
    private readonly ConexionDbmsAlert emisor = new();
    private readonly CancellationTokenSource cancelacion = new();
    /// <summary>
    /// The receive callback fills it with TryAdd, and TryTake with a timeout blocks the test until
    /// the listener delivers.
    /// </summary>
    private readonly BlockingCollection<RecibidoEventArgs> recibidos = new();

    /// <summary>
    /// Ejecuta un bloque de dbms_alert con los parámetros dados, y devuelve el comando.
    /// </summary>
    private static DbCommand Ejecuta(DbConnection p_conexion, string p_bloque, params (string Nombre, object Valor)[] p_parametros)
    {
        DbCommand v_comando = p_conexion.CreateCommand();
        v_comando.CommandText = p_bloque;

        foreach ((string v_nombre, object v_valor) in p_parametros)
        {
            DbParameter v_parametro = v_comando.CreateParameter();
            v_parametro.ParameterName = v_nombre;
            v_parametro.Value = v_valor;
            // A null value marks an output parameter, so callers pass null for the values
            // dbms_alert writes back, such as message and status.
            v_parametro.Direction = v_valor == null ? ParameterDirection.Output : ParameterDirection.Input;
            v_comando.Parameters.Add(v_parametro);
        }

        v_comando.ExecuteNonQuery();

        return v_comando;
    }

    private void Envia(string p_evento, string p_mensaje)
        => Ejecuta(emisor, "begin dbms_alert.signal(:name, :message); end;", ("name", p_evento), ("message", p_mensaje));

    /// <summary>
    /// Empieza a escuchar el evento y espera a estar suscrito.
    /// </summary>
    private async Task<Task> EmpiezaAEscuchar(string p_evento)
    {
        TaskCompletionSource<string> v_suscrito = new();
        // The first callback runs on subscription and completes v_suscrito with the event name;
        // TrySetResult keeps a repeated call from throwing.
        Task v_escucha = escucha.Escucha(p_evento,
            (p_emisor, p_argumentos) => Task.FromResult(v_suscrito.TrySetResult(p_argumentos.Evento)),
            (p_emisor, p_argumentos) => Task.FromResult(recibidos.TryAdd(p_argumentos)),
            cancelacion.Token, p_tiempoEspera: 1);

        // Returning only after the subscription is confirmed means signals sent afterwards cannot
        // be missed, and the ten-second limit stops a hung listener from blocking the test.
        Assert.Equal(p_evento, await v_suscrito.Task.WaitAsync(TimeSpan.FromSeconds(10)));

        return v_escucha;
    }

    [Fact]
    public async Task Escucha_EntregaCadaAlertaConSuNombreYMensaje()
    {
        await EmpiezaAEscuchar("pedidos");

        Envia("pedidos", "uno");
        Envia("pedidos", "dos");

        Assert.True(recibidos.TryTake(out RecibidoEventArgs v_primero, 10000));
        Assert.True(recibidos.TryTake(out RecibidoEventArgs v_segundo, 10000));
        // Order() sorts the two strings, so the check does not depend on which alert arrives
        // first.
        Assert.Equal(["pedidos:dos", "pedidos:uno"], new[] { v_primero, v_segundo }.Select(p_alerta => $"{p_alerta.Evento}:{p_alerta.Mensaje}").Order());

        cancelacion.Cancel();
    }

    [Fact]
    public async Task Escucha_AlCancelar_QuitaElRegistroYCierraLaConexion()
    {
        Task v_escucha = await EmpiezaAEscuchar("avisos");

        cancelacion.Cancel();
        await v_escucha.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.Equal(ConnectionState.Closed, escucha.State);
        Envia("avisos", "tarde");
        // A signal is sent after cancelling, and then the listener connection waits for avisos
        // with zero wait time. Status 1 is dbms_alert's timeout result, so the late alert was not
        // delivered to it.
        DbCommand v_espera = Ejecuta(escucha, "begin dbms_alert.waitone(:name, :message, :status, :espera); end;", ("name", "avisos"), ("message", null), ("status", null), ("espera", 0));
        Assert.Equal(1m, v_espera.Parameters["status"].Value);
    }

    /// <summary>
    /// Conexión cuya base de datos no se alcanza: cuenta los intentos de abrirla.
    /// </summary>
    private class ConexionInalcanzable : ConexionDbmsAlert
    {
        /// <summary>
        /// Counts the calls to Open, so the test can tell whether the listener retried.
        /// </summary>
        public int Intentos;

        public override void Open()
        {
            Intentos++;
            throw new InvalidOperationException("Base de datos inalcanzable");
        }
    }

    /// <summary>
    /// Conexión que pasa al estado roto al abrirse, y cuyos comandos fallan desde entonces.
    /// </summary>
    private class ConexionRota : ConexionDbmsAlert
    {
        public bool Rota;

        /// <summary>
        /// Reports Broken only while the base connection is open, so once the listener closes it
        /// the state reads Closed and the spin-wait ends.
        /// </summary>
        public override ConnectionState State
            => Rota && base.State == ConnectionState.Open ? ConnectionState.Broken : base.State;

        protected override DbCommand CreateDbCommand()
            => Rota ? throw new InvalidOperationException("Conexión rota") : base.CreateDbCommand();
    }

    [Fact]
    public async Task Escucha_ConLaConexionRota_LaCierraYSigueEscuchando()
    {
        Task v_escucha = await EmpiezaAEscuchar("rotura");

        escucha.Rota = true;

        // The listener must notice the broken state and close the connection, but its task must
        // still be running.
        Assert.True(SpinWait.SpinUntil(() => escucha.State == ConnectionState.Closed, 10000));
        Assert.False(v_escucha.IsCompleted);
        cancelacion.Cancel();
        await v_escucha.WaitAsync(TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Escucha_SinBaseDeDatos_TrazaElErrorYEsperaAntesDeReintentar()
    {
        ConexionInalcanzable v_conexion = new();
        StringWriter v_traza = new();
        TextWriterTraceListener v_oyente = new(v_traza);
        Trace.Listeners.Add(v_oyente);

        // Null callbacks are enough here because Open always throws, so no subscription or alert
        // can happen.
        Task v_escucha = v_conexion.Escucha("avisos", null, null, cancelacion.Token);
        Assert.True(SpinWait.SpinUntil(() => v_conexion.Intentos > 0, 10000));
        // After the first failed open, 300 ms pass with no second attempt, so the retry pause must
        // be longer than that.
        await Task.Delay(300);
        cancelacion.Cancel();
        await v_escucha.WaitAsync(TimeSpan.FromSeconds(10));
        Trace.Listeners.Remove(v_oyente);

        Assert.Equal(1, v_conexion.Intentos);
        Assert.Contains("Base de datos inalcanzable", v_traza.ToString());
    }
}
