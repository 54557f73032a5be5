/*
 * Keyed by the REFERENCIA string itself; PADRAO is a plain int, 0 unless set.
 */
using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    public class TB_REF_INVENTARIO
    {
        [Key]
        public string REFERENCIA { get; set; } = string.Empty;
        public int PADRAO { get; set; }
    }
}
