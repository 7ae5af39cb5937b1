using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Dalrazo.Utilidades;

namespace Dalrazo.Bd.Utilidades
{
    /// <summary>
    /// Clase que permite la implementación de extensiones dedicadas a DbConection.
    /// </summary>
    public static class DBConnectionExtensiones
    {
        /// <summary>
        /// Handlers of this type are started on the thread pool and are not awaited by the
        /// listening loop. Their sender is the listening DbConnection.
        /// </summary>
        public delegate Task AsyncEventHandler<in T>(
            object sender, T e
        );

        /// <summary>
        /// Pausa de Escucha tras un fallo, antes de volver a intentar.
        /// </summary>
        private static readonly TimeSpan PausaEntreIntentos = TimeSpan.FromSeconds(5);


        /// <summary>
        /// Método que permite escuchar en una conexión a una base de datos, a los eventos lanzados por la base de datos.
        /// </summary>
        /// <param name="p_conexion">Conexión a utilizar para escuchar eventos.</param>
        /// <param name="p_evento">Nombre del evento al que escuchar.</param>
        /// <param name="p_onSuscrito">Método a invocar en caso de querer informar de que se ha conectado al evento.</param>
        /// <param name="p_onRecibido">Método a invocar en caso de querer informar de que se ha recibido el evento.</param>
        /// <param name="p_token">Token para cancelar la escucha a eventos.</param>
        /// <param name="p_tiempoEspera">Tiempo de espera máximo a que suceda el evento.</param>
        /// <param name="p_polls">Número de intentos en caso de que no haya resultados por alcanzar el tiempo de espera máximo.</param>
        /// <returns>Task asíncrono de escucha de eventos.</returns>
        public static async Task Escucha(this DbConnection p_conexion, string p_evento,
                AsyncEventHandler<SubscritoEventArgs> p_onSuscrito, AsyncEventHandler<RecibidoEventArgs> p_onRecibido,
                CancellationToken p_token, int p_tiempoEspera = 24*60*60*1000, int p_polls = 3)
            => await Task.Run(async () =>
                {
                    // Reconnect loop. Any failure other than TaskCanceledException is traced,
                    // and the next pass starts after PausaEntreIntentos. Only cancellation ends
                    // the loop.
                    while (true)
                    {
                        if (p_token.IsCancellationRequested) return;

                        try
                        {
                            await p_conexion.OpenAsync();

                            // Configura and Registra run on every pass because dbms_alert defaults
                            // and registrations belong to the database session, and that session
                            // ends when the connection closes.
                            await Configura(p_conexion, p_polls, p_token);

                            await Registra(p_conexion, p_evento, p_onSuscrito, p_token);

                            // p_tiempoEspera defaults to 24*60*60*1000 = 86,400,000 and is passed
                            // unchanged to dbms_alert.waitone as its timeout.
                            await EsperaVarios(p_conexion, p_evento, p_onRecibido, p_tiempoEspera, p_token);
                        }
                        catch (TaskCanceledException)
                        {
                            // EsperaVarios throws this when the token is cancelled. Returning here
                            // ends listening after the finally block has run.
                            return;
                        }
                        catch (Exception v_excepcion)
                        {
                            v_excepcion.Trazar();
                        }
                        finally
                        {
                            // Cleanup runs only on an open or broken connection: the registration is
                            // removed first, then the connection is closed so that the next pass can
                            // open it again, even when the removal fails on a broken connection. It
                            // takes no token: when listening is cancelled, p_token already is.
                            if (p_conexion.State is ConnectionState.Open or ConnectionState.Broken)
                            {
                                try
                                {
                                    await Cancela(p_conexion, p_evento, CancellationToken.None);
                                }
                                catch (Exception v_excepcion)
                                {
                                    v_excepcion.Trazar();
                                }

                                await p_conexion.CloseAsync();
                            }
                        }

                        // Only a failure gets here, since EsperaVarios ends only by throwing. A
                        // cancellation cuts the pause short.
                        await Task.Delay(PausaEntreIntentos, p_token).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
                    }
                }
            );

        /// <summary>
        /// Método asíncrono que permite configurar una conexión a base de datos para el registro de eventos a través de una conexión.
        /// </summary>
        /// <param name="p_conexion">Conexión a configurar.</param>
        /// <param name="p_polls">Número de intentos asociados a las esperas de eventos.</param>
        /// <param name="p_token">Token para cancelar la tarea en caso de cerrar la aplicación.</param>
        /// <returns>Task asíncrono de configuración.</returns>
        private static async Task Configura(DbConnection p_conexion, int p_polls, CancellationToken p_token)
        {
            using DbCommand v_comando = p_conexion.CreateCommand();
            // Binds p_polls as Int32 to dbms_alert.set_defaults, which sets the package's polling
            // for this session.
            v_comando.CommandText = "begin dbms_alert.set_defaults(:polls); end;";

            DbParameter v_polls = v_comando.CreateParameter();
            v_polls.ParameterName = "polls";
            v_polls.DbType =  DbType.Int32;
            v_polls.Value =  p_polls;
            v_comando.Parameters.Add(v_polls);

            await v_comando.ExecuteNonQueryAsync(p_token);

            Trace.WriteLine("Configurado dbms_alert");
        }

        /// <summary>
        /// Método asíncrono encargado de registrar eventos de base de datos según un nombre e invocar la función pasada como parámetro en caso de suscribirse con éxito.
        /// </summary>
        /// <param name="p_conexion">Conexión a base de datos que permite de encargarse del registro de eventos.</param>
        /// <param name="p_evento">Nombre del evento a registrar.</param>
        /// <param name="p_onSuscrito">Método a invocar en caso de querer informar de que se ha conectado al evento.</param>
        /// <param name="p_token">Token para cancelar la tarea en caso de cerrar la aplicación.</param>
        /// <returns>Task asíncrono de registro de eventos.</returns>
        private static async Task Registra(DbConnection p_conexion, string p_evento, AsyncEventHandler<SubscritoEventArgs> p_onSuscrito, CancellationToken p_token)
        {
            using DbCommand v_comando = p_conexion.CreateCommand();
            v_comando.CommandText = "begin dbms_alert.register(:name); end;";

            DbParameter v_evento = v_comando.CreateParameter();
            v_evento.ParameterName = "name";
            v_evento.DbType =  DbType.String;
            v_evento.Size =  256;
            v_evento.Value =  p_evento;
            v_comando.Parameters.Add(v_evento);

            await v_comando.ExecuteNonQueryAsync(p_token);

            Trace.WriteLine($"Registrado dbms_alert para eventos de '{p_evento}'");

            // Fire-and-forget: the subscription handler runs on the thread pool, so waiting starts
            // without awaiting it. It may still be running when the first alert arrives. Its
            // exceptions are traced and never reach Escucha.
            _ = Task.Run(async () =>
            {
                try
                {
                    await (p_onSuscrito?.Invoke(p_conexion, new(p_evento)) ?? Task.CompletedTask);
                }
                catch (Exception v_excepcion)
                {
                    v_excepcion.Trazar();
                }
            });
        }

        /// <summary>
        /// Método asíncrono encargado de cancelar eventos de base de datos según un nombre.
        /// </summary>
        /// <param name="p_conexion">Conexión a base de datos que permite de encargarse de la cancelación de eventos.</param>
        /// <param name="p_evento">Nombre del evento a cancelar.</param>
        /// <param name="p_token">Token para cancelar la tarea en caso de cerrar la aplicación.</param>
        /// <returns>Task asíncrono de cancelación de eventos.</returns>
        private static async Task Cancela(DbConnection p_conexion, string p_evento, CancellationToken p_token)
        {
            using DbCommand v_comando = p_conexion.CreateCommand();
            // Removes this session's registration for the event. Escucha calls it only while the
            // connection is open or broken.
            v_comando.CommandText = "begin dbms_alert.remove(:name); end;";

            DbParameter v_evento = v_comando.CreateParameter();
            v_evento.ParameterName = "name";
            v_evento.DbType =  DbType.String;
            v_evento.Size =  256;
            v_evento.Value =  p_evento;
            v_comando.Parameters.Add(v_evento);

            await v_comando.ExecuteNonQueryAsync(p_token);

            Trace.WriteLine($"Cancelado dbms_alert para eventos de '{p_evento}'");
        }

        /// <summary>
        /// Método asíncrono encargado de esperar a uno o más eventos.
        /// </summary>
        /// <param name="p_conexion">Conexión a base de datos que permite de encargarse de la espera de un o más eventos.</param>
        /// <param name="p_evento">Nombre del evento a esperar.</param>
        /// <param name="p_onRecibido">Método a invocar en caso de querer informar de que se ha recibido el evento.</param>
        /// <param name="p_tiempoEspera">Tiempo de espera máximo a que suceda el evento.</param>
        /// <param name="p_token">Token para cancelar la tarea en caso de cerrar la aplicación.</param>
        /// <returns>Task asíncrono de espera de eventos.</returns>
        private static async Task EsperaVarios(DbConnection p_conexion, string p_evento, AsyncEventHandler<RecibidoEventArgs> p_onRecibido, int p_tiempoEspera, CancellationToken p_token)
        {
            while (true)
            {
                if (p_token.IsCancellationRequested)
                {
                    // Throws instead of returning so that Escucha leaves its retry loop rather
                    // than reconnecting. A timeout in EsperaUno just leads to another wait.
                    throw new TaskCanceledException();
                }

                await EsperaUno(p_conexion, p_evento, p_onRecibido, p_tiempoEspera, p_token);
            }
        }
        
        /// <summary>
        /// Método asíncrono encargado de esperar a un evento.
        /// </summary>
        /// <param name="p_conexion">Conexión a base de datos que permite de encargarse de la espera del evento.</param>
        /// <param name="p_evento">Nombre del evento a esperar.</param>
        /// <param name="p_onRecibido">Método a invocar en caso de querer informar de que se ha recibido el evento.</param>
        /// <param name="p_tiempoEspera">Tiempo de espera máximo a que suceda el evento.</param>
        /// <param name="p_token">Token para cancelar la tarea en caso de cerrar la aplicación.</param>
        /// <returns>Task asíncrono de espera de evento.</returns>
        private static async Task EsperaUno(DbConnection p_conexion, string p_evento, AsyncEventHandler<RecibidoEventArgs> p_onRecibido, int p_tiempoEspera, CancellationToken p_token)
        {
            using DbCommand v_comando = p_conexion.CreateCommand();
            // waitone blocks the connection until the alert is signalled or the timeout passes. It
            // returns status 0 for a received alert and 1 for a timeout.
            v_comando.CommandText = "begin dbms_alert.waitone(:name, :message, :status, :espera); end;";

            DbParameter v_evento = v_comando.CreateParameter();
            v_evento.ParameterName = "name";
            v_evento.DbType =  DbType.String;
            v_evento.Size =  256;
            v_evento.Value =  p_evento;
            v_comando.Parameters.Add(v_evento);

            DbParameter v_mensaje = v_comando.CreateParameter();
            v_mensaje.ParameterName = "message";
            v_mensaje.DbType =  DbType.String;
            v_mensaje.Size =  256;
            // The message is read back into an output buffer sized to 256 characters.
            v_mensaje.Direction =  ParameterDirection.Output;
            v_comando.Parameters.Add(v_mensaje);

            DbParameter v_estado = v_comando.CreateParameter();
            v_estado.ParameterName = "status";
            v_estado.DbType =  DbType.Decimal;
            v_estado.Direction =  ParameterDirection.Output;
            v_comando.Parameters.Add(v_estado);

            DbParameter v_espera = v_comando.CreateParameter();
            v_espera.ParameterName = "espera";
            v_espera.DbType =  DbType.Int32;
            v_espera.Value =  p_tiempoEspera;
            v_comando.Parameters.Add(v_espera);

            Trace.WriteLine($"Esperando dbms_alert para eventos de '{p_evento}'");

            await v_comando.ExecuteNonQueryAsync(p_token);

            // Only status 0 raises p_onRecibido. A timeout reports nothing, and EsperaVarios waits
            // again.
            if (Convert.ToDecimal(v_estado.Value) == decimal.Zero)
            {
                // Convert.ToString turns a null database value into an empty string.
                string v_mensajeRecibido = Convert.ToString(v_mensaje.Value);

                Trace.WriteLine($"Recibido dbms_alert de evento '{p_evento}': {v_mensajeRecibido}");

                RecibidoEventArgs v_argumentos = new(p_evento, v_mensajeRecibido);

                // Each alert's handler runs separately on the thread pool, so handlers for
                // consecutive alerts may overlap or finish out of order. Their failures are only
                // traced.
                _ = Task.Run(async () =>
                {
                    try
                    {
                        await (p_onRecibido?.Invoke(p_conexion, v_argumentos) ?? Task.CompletedTask);
                    }
                    catch (Exception v_excepcion)
                    {
                        v_excepcion.Trazar();
                    }
                });
            }
        }
    }
}
