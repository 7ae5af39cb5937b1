// Stand-in for the Oracle server's dbms_alert package; no Oracle server runs on these machines.
// A DbConnection whose commands run the blocks that DBConnectionExtensiones.Escucha sends, and
// dbms_alert.signal for the sender, over one registry that all its connections share. Each
// connection is one session: its registrations last until remove. Its parameters are the Oracle
// driver's own, since Microsoft.Data.Sqlite's refuse the output direction that waitone needs.
using System.Data;
using System.Data.Common;
using Oracle.ManagedDataAccess.Client;

namespace Dalrazo.Bd.Stubs;

/// <summary>
/// Conexión sustituta de un servidor Oracle que solo sabe de dbms_alert.
/// </summary>
public class ConexionDbmsAlert : DbConnection
{
    /// <summary>
    /// Alertas por leer de cada registro (conexión y nombre); también es el cerrojo del registro.
    /// </summary>
    private static readonly Dictionary<(ConexionDbmsAlert, string), Queue<string>> Registro = new();

    private ConnectionState estado = ConnectionState.Closed;

    public override string ConnectionString { get; set; } = "";
    public override string Database => "";
    public override string DataSource => "";
    public override string ServerVersion => "";
    public override ConnectionState State => estado;

    public override void Open() => estado = ConnectionState.Open;
    public override void Close() => estado = ConnectionState.Closed;
    public override void ChangeDatabase(string p_bd) => throw new NotSupportedException();
    protected override DbTransaction BeginDbTransaction(IsolationLevel p_nivel) => throw new NotSupportedException();
    protected override DbCommand CreateDbCommand() => new Comando { Connection = this };

    /// <summary>
    /// Comando que ejecuta los bloques de dbms_alert.
    /// </summary>
    private class Comando : DbCommand
    {
        private readonly OracleParameterCollection parametros = new OracleCommand().Parameters;
        private bool cancelado;

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbParameterCollection DbParameterCollection => parametros;
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameter CreateDbParameter() => new OracleParameter();
        public override void Prepare() { }
        public override object ExecuteScalar() => throw new NotSupportedException();
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior p_comportamiento) => throw new NotSupportedException();

        public override void Cancel()
        {
            lock (Registro)
            {
                cancelado = true;
                Monitor.PulseAll(Registro);
            }
        }

        public override int ExecuteNonQuery()
        {
            lock (Registro)
            {
                switch (CommandText)
                {
                    case "begin dbms_alert.set_defaults(:polls); end;":
                        break;
                    case "begin dbms_alert.register(:name); end;":
                        Registro.TryAdd(Clave, new());
                        break;
                    case "begin dbms_alert.remove(:name); end;":
                        Registro.Remove(Clave);
                        break;
                    case "begin dbms_alert.signal(:name, :message); end;":
                        foreach (((ConexionDbmsAlert, string Nombre) v_clave, Queue<string> v_alertas) in Registro)
                            if (v_clave.Nombre == Clave.Item2) v_alertas.Enqueue((string)parametros["message"].Value);
                        Monitor.PulseAll(Registro);
                        break;
                    case "begin dbms_alert.waitone(:name, :message, :status, :espera); end;":
                        EsperaUna();
                        break;
                    default:
                        throw new NotSupportedException(CommandText);
                }
            }

            return -1;
        }

        private (ConexionDbmsAlert, string) Clave => ((ConexionDbmsAlert)Connection, (string)parametros["name"].Value);

        /// <summary>
        /// Espera una alerta del registro hasta el tiempo de espera en segundos: estado 0 y su mensaje, o estado 1.
        /// </summary>
        private void EsperaUna()
        {
            DateTime v_limite = DateTime.UtcNow.AddSeconds(Convert.ToInt32(parametros["espera"].Value));
            Queue<string> v_alertas;

            while (!(Registro.TryGetValue(Clave, out v_alertas) && v_alertas.Count > 0))
            {
                if (cancelado) throw new OperationCanceledException();

                double v_resto = (v_limite - DateTime.UtcNow).TotalMilliseconds;

                if (v_resto <= 0)
                {
                    parametros["status"].Value = 1m;
                    return;
                }

                Monitor.Wait(Registro, (int)Math.Ceiling(Math.Min(v_resto, int.MaxValue)));
            }

            parametros["message"].Value = v_alertas.Dequeue();
            parametros["status"].Value = 0m;
        }
    }
}
