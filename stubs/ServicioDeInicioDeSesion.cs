// Stand-in for the sign-in service that issues the sids of the `sid` header; no such service runs
// on these machines. It issues a sid in the format that Dalrazo.Bd.Modelos.Sid reads.
using System.Security.Cryptography;
using System.Text;

namespace Dalrazo.Bd.Stubs;

/// <summary>
/// Servicio de inicio de sesión sustituto, que emite sids.
/// </summary>
public static class ServicioDeInicioDeSesion
{
    /// <summary>
    /// Emite un sid para la cadena dada, cifrado con la llave dada.
    /// </summary>
    /// <param name="p_cadena">Cadena del sid.</param>
    /// <param name="p_llave">Llave compartida (LlaveSid).</param>
    /// <param name="p_emision">Momento de emisión.</param>
    /// <returns>El valor del sid.</returns>
    public static string EmiteSid(string p_cadena, string p_llave, DateTimeOffset p_emision)
    {
        using Aes v_aes = Aes.Create();
        v_aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(p_llave));

        byte[] v_cifrado = v_aes.EncryptCbc(Encoding.UTF8.GetBytes($"{p_emision.ToUnixTimeSeconds()}|{p_cadena}"), v_aes.IV);

        return Convert.ToBase64String([.. v_aes.IV, .. v_cifrado]);
    }
}
