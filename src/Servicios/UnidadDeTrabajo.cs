using System.Data;
using System.Data.Common;
using NeoSmart.AsyncLock;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Unidad de trabajo sobre una conexión de base de datos.
	/// </summary>
	public class UnidadDeTrabajo : IUnidadDeTrabajo
	{
		/// <summary>
		/// Conexión de base de datos.
		/// </summary>
		private readonly DbConnection conexion;

		/// <summary>
		/// Objeto de sincronización de la unidad.
		/// </summary>
		private readonly AsyncLock bloqueo = new();

		/// <summary>
		/// Transacción en curso, o null fuera de ella.
		/// </summary>
		private DbTransaction transaccion;

		/// <summary>
		/// Construye una unidad de trabajo sobre la conexión dada.
		/// </summary>
		/// <param name="p_conexion">Conexión de base de datos.</param>
		public UnidadDeTrabajo(DbConnection p_conexion)
		{
			conexion = p_conexion;
		}

		/// <inheritdoc />
		IDbTransaction IUnidadDeTrabajo._Transaccion => transaccion;

		/// <inheritdoc />
		AsyncLock IUnidadDeTrabajo.Lock => bloqueo;

		/// <inheritdoc />
		void IUnidadDeTrabajo.Empieza()
		{
			if (conexion.State == ConnectionState.Closed) conexion.Open();

			transaccion = conexion.BeginTransaction();
		}

		/// <inheritdoc />
		void IUnidadDeTrabajo.Valida()
		{
			transaccion.Commit();
			Termina();
		}

		/// <inheritdoc />
		void IUnidadDeTrabajo.Descarta()
		{
			transaccion.Rollback();
			Termina();
		}

		/// <inheritdoc />
		async Task IUnidadDeTrabajo.EmpiezaAsync()
		{
			if (conexion.State == ConnectionState.Closed) await conexion.OpenAsync();

			transaccion = await conexion.BeginTransactionAsync();
		}

		/// <inheritdoc />
		async Task IUnidadDeTrabajo.ValidaAsync()
		{
			await transaccion.CommitAsync();
			Termina();
		}

		/// <inheritdoc />
		async Task IUnidadDeTrabajo.DescartaAsync()
		{
			await transaccion.RollbackAsync();
			Termina();
		}

		/// <summary>
		/// Libera la transacción terminada y la deja en null, para que la siguiente ejecución empiece otra.
		/// </summary>
		private void Termina()
		{
			transaccion.Dispose();
			transaccion = null;
		}

		/// <inheritdoc />
		public void Dispose()
		{
			transaccion?.Dispose();
		}
	}
}
