using NeoSmart.AsyncLock;
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

namespace Dalrazo.Bd.Servicios
{
	/// <summary>
	/// Define la unidad de trabajo de base de datos.
	/// </summary>
	public interface IUnidadDeTrabajo: IDisposable
	{
		#region Propiedades
		
		/// <summary>
		/// Obtiene la transacción.
		/// </summary>
		/// <remarks>Solo se puede obtener si la ejecución está corriendo dentro de la transacción.<br/>
		/// Si <see cref="_Transaccion"/> es null, lanzará una excepción invalida de operación.</remarks>
		/// <exception cref="InvalidOperationException">No se ha iniciado una transacción.<br/> Solo se puede obtener la transacción dentro del bloque de ejecución de <see cref="IUnidadDeTrabajo"/>.Ejecuta o <see cref="IUnidadDeTrabajo"/>.EjecutaAsync</exception>
		public IDbTransaction Transaccion
		{
			get
			{
				// Throws whenever no transaction is active, so the transaction can only be read
				// inside an Ejecuta or EjecutaAsync block.
				if (_Transaccion == null)
				{
					throw new InvalidOperationException("No se ha iniciado una transacción. Solo se puede obtener la transacción dentro del bloque de ejecución de IUnidadDeTrabajo.Ejecuta o IUnidadDeTrabajo.EjecutaAsync");
				}

				return _Transaccion;
			}
		}

		/// <summary>
		/// Obtiene la transacción protegida para usarla en la implementación por parte de las clases hijo.
		/// </summary>
		protected IDbTransaction _Transaccion { get; }

		/// <summary>
		/// Obtiene el objeto de sincronización.
		/// </summary>
		protected AsyncLock Lock { get; }
		#endregion
		
		#region Métodos

		/// <summary>
		/// Ejecuta un método dentro de una transacción.
		/// </summary>
		/// <param name="p_funcion">Función a ejecutar en la transacción.</param>
		/// <typeparam name="T">Tipo devuelto en la ejecución.</typeparam>
		/// <returns>Los datos devueltos de la ejecución en la función pasada por parámetro.</returns>
		public T Ejecuta<T>(Func<T> p_funcion)
		{
			T v_resultado;

			// Nesting rule: only the outermost call starts, commits or rolls back. An inner call
			// sees a non-null _Transaccion and simply runs inside it. Implementations must set
			// _Transaccion in Empieza and reset it to null after Valida and Descarta.
			if (_Transaccion == null)
			{
				Empieza();

				try
				{
					v_resultado = p_funcion();
				}
				catch
				{
					// Rolls back, then rethrows the original exception with its stack trace
					// intact.
					Descarta();

					throw;
				}

				Valida();
			}
			else
			{
				v_resultado = p_funcion();
			}

			return v_resultado;
		}

		/// <summary>
		/// Ejecuta un método de forma transaccional.
		/// </summary>
		/// <param name="p_funcion">Acción a ejecutar en la transacción.</param>
		public void Ejecuta(Action p_funcion)
		{
			// Same nesting rule as the generic overload.
			if (_Transaccion == null)
			{
				Empieza();

				try
				{
					p_funcion();
				}
				catch
				{
					Descarta();

					throw;
				}

				Valida();
			}
			else
			{
				p_funcion();
			}
		}

		/// <summary>
		/// Descarta transacción.
		/// </summary>
		protected void Descarta();
		
		/// <summary>
		/// Valida transacción.
		/// </summary>
		protected void Valida();
		
		/// <summary>
		/// Empieza transacción.
		/// </summary>
		protected void Empieza();

		/// <summary>
		/// Ejecuta un método asíncrono de forma transaccional.
		/// </summary>
		/// <param name="p_funcion">Función a ejecutar en la transacción.</param>
		/// <typeparam name="T">Tipo devuelto en la ejecución.</typeparam>
		/// <returns>Task asíncrono.</returns>
		public async Task<T> EjecutaAsync<T>(Func<Task<T>> p_funcion)
		{
			// Async calls are serialised through Lock. The synchronous Ejecuta overloads take no
			// lock.
			using (await Lock.LockAsync())
			{
				T v_resultado;

				if (_Transaccion == null)
				{
					await EmpiezaAsync();

					try
					{
						v_resultado = await p_funcion();
					}
					catch
					{
						await DescartaAsync();

						throw;
					}

					await ValidaAsync();
				}
				else
				{
					v_resultado = await p_funcion();
				}

				return v_resultado;
			}
		}

		/// <summary>
		/// Ejecuta un método asíncrono de forma transaccional.
		/// </summary>
		/// <param name="p_funcion">Acción a ejecutar en la transacción.</param>
		/// <returns>Task asíncrono.</returns>
		public async Task EjecutaAsync(Func<Task> p_funcion)
		{
			using (await Lock.LockAsync())
			{
				if (_Transaccion == null)
				{
					await EmpiezaAsync();

					try
					{
						await p_funcion();
					}
					catch
					{
						await DescartaAsync();

						throw;
					}

					await ValidaAsync();
				}
				else
				{
					await p_funcion();
				}
			}
		}

		/// <summary>
		/// Descarta transacción asíncrona.
		/// </summary>
		protected Task DescartaAsync();
		
		/// <summary>
		/// Valida transacción asíncrona.
		/// </summary>
		protected Task ValidaAsync();
		
		/// <summary>
		/// Empieza transacción asíncrona.
		/// </summary>
		protected Task EmpiezaAsync();
		
		#endregion
	}
}
