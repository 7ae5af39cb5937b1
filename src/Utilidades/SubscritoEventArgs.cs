using System;

namespace Dalrazo.Bd.Utilidades
{
    /// <summary>
    /// Clase que permite la implementación de argumentos de eventos de suscripción de alertas de base de datos.
    /// </summary>
    public class SubscritoEventArgs: EventArgs
	{
		/// <summary>
		/// Nombre del evento suscrito.
		/// </summary>
		public string Evento { get; private set; }


		/// <summary>
		/// Construye a una instancia de la clase SubscritoEventArgs.
		/// </summary>
		/// <param name="p_evento">Nombre del evento a suscribir.</param>
		public SubscritoEventArgs(string p_evento)
		{
			// Set only here, once dbms_alert.register has completed for this event name.
			Evento = p_evento;
		}
	}
}
