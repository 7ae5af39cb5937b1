using System.Reflection;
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

    /// <summary>
    /// Elige, entre los candidatos dados, el primero cuya clase lleva el controlador dado.
    /// </summary>
    /// <exception cref="ArgumentException">Ningún candidato lleva el controlador dado.</exception>
    internal static T Elige<T>(IEnumerable<T> p_candidatos, ControladorBD p_controlador)
        => p_candidatos.FirstOrDefault(p_candidato => p_candidato.GetType().GetCustomAttribute<ControladorBdAttribute>()?.Controlador == p_controlador)
            ?? throw new ArgumentException($"No hay {typeof(T).Name} para el controlador {p_controlador}", nameof(p_controlador));
}
