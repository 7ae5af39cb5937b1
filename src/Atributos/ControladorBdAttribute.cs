using Dalrazo.Bd.Modelos;

namespace Dalrazo.Bd.Atributos;

/// <summary>
/// Only one per class; subclasses inherit it, so derived types report the base's database engine.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
public class ControladorBdAttribute : Attribute
{
    public ControladorBD Controlador {get; private set;}

    public ControladorBdAttribute(ControladorBD p_controlador)
    {
        Controlador = p_controlador;
    }
}
