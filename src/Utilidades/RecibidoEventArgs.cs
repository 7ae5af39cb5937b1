using System;

namespace Dalrazo.Bd.Utilidades
{
    /// <summary>
    /// Clase que permite la implementación de argumentos de eventos de recibido de alertas de base de datos.
    /// </summary>
    public class RecibidoEventArgs : EventArgs
	{
		/// <summary>
		/// Nombre del evento recibido.
		/// </summary>
		public string Evento { get; private set; }

		/// <summary>
		/// Mensaje del evento recibido.
		/// </summary>
		public string Mensaje { get; private set; }


		/// <summary>
		/// Construye a una instancia de la clase RecibidoEventArgs.
		/// </summary>
		/// <param name="p_evento">Nombre del evento a recibir.</param>
		/// <param name="p_mensaje">Mensaje del evento a recibir.</param>
		public RecibidoEventArgs(string p_evento, string p_mensaje)
		{
			// Both values are set only here. Mensaje is the waitone output text, at most 256
			// characters, and never null.
			Evento = p_evento;
			Mensaje = p_mensaje;
		}
    }
}
