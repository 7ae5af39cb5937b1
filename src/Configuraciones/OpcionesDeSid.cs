/*
 * Plain settable holder for an integer duration and a string key, with no validation.
 */
namespace Dalrazo.Bd.Configuraciones;

public class OpcionesDeSid {
    public int DuracionSid {get; set;}
    /// <summary>
    /// Stays null until assigned, since no default is set here.
    /// </summary>
    public string LlaveSid {get; set; }
}
