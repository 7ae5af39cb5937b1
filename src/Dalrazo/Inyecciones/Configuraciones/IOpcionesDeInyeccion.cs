namespace Dalrazo.Inyecciones.Configuraciones
{
	/// <summary>
	/// Opciones de inyección que guarda un <see cref="ProveedorDeOpcionesDeInyeccion"/>.
	/// </summary>
	public interface IOpcionesDeInyeccion
	{
	}
}
