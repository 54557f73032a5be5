/*
 * The PrimaryKey attribute makes all four leading columns the key, so one ENDERECO may repeat
 * under another EMPFIL, ESTAB or DEPOSITO; FL_ATIVO is a nullable char.
 */
using Microsoft.EntityFrameworkCore;
namespace Domain.Entities
{
    [PrimaryKey(nameof(EMPFIL), nameof(ESTAB), nameof(DEPOSITO), nameof(ENDERECO))]
    public class TB_ENDER
    {
        public int EMPFIL { get; set; }
        public int ESTAB { get; set; }
        public int DEPOSITO { get; set; }
        public string ENDERECO { get; set; } = string.Empty;
        public string? RUA { get; set; }
        public string? SETOR { get; set; }
        public char? FL_ATIVO { get; set; }
    }
}
