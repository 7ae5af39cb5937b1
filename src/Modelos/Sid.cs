using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Dalrazo.Bd.Modelos;

/// <summary>
/// Sid emitido por el servicio de inicio de sesión: Base64 de un IV de 16 bytes seguido del texto
/// cifrado con AES-CBC (PKCS7), cuya llave es el SHA-256 de la llave del sid en UTF-8. El texto
/// en claro es "&lt;emisión en segundos Unix&gt;|&lt;cadena&gt;".
/// </summary>
public class Sid
{
    /// <summary>
    /// Valor cifrado del sid.
    /// </summary>
    private readonly string valor;

    /// <summary>
    /// Segundos de validez del sid desde su emisión.
    /// </summary>
    private readonly int duracion;

    /// <summary>
    /// Llave compartida con el servicio de inicio de sesión.
    /// </summary>
    private readonly string llave;

    /// <summary>
    /// Construye un sid.
    /// </summary>
    /// <param name="p_valor">Valor cifrado del sid.</param>
    /// <param name="p_duracion">Segundos de validez del sid desde su emisión.</param>
    /// <param name="p_llave">Llave compartida con el servicio de inicio de sesión.</param>
    public Sid(string p_valor, int p_duracion, string p_llave)
    {
        valor = p_valor;
        duracion = p_duracion;
        llave = p_llave;
    }

    /// <summary>
    /// Obtiene la cadena del sid, descifrada con la llave.
    /// </summary>
    /// <exception cref="Exception">El valor no se descifra con la llave, o el sid ha caducado.</exception>
    public string Cadena
    {
        get
        {
            byte[] v_datos = Convert.FromBase64String(valor);

            using Aes v_aes = Aes.Create();
            v_aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(llave));

            string v_texto = Encoding.UTF8.GetString(v_aes.DecryptCbc(v_datos.AsSpan(16), v_datos.AsSpan(0, 16)));
            int v_separador = v_texto.IndexOf('|');
            long v_emision = long.Parse(v_texto.AsSpan(0, v_separador), CultureInfo.InvariantCulture);

            if (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - v_emision > duracion)
                throw new InvalidOperationException("El sid ha caducado");

            return v_texto.Substring(v_separador + 1);
        }
    }
}
