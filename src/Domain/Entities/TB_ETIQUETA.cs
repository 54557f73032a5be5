/*
 * ID_ETIQUETA is the long key; only DEPOSITO and C_PROD are also non-null, so every other column
 * may read as null.
 */
using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    public class TB_ETIQUETA
    {
        [Key]
        public long ID_ETIQUETA { get; set; }
        public int? EMP_FIL { get; set; }
        public int DEPOSITO { get; set; }
        public string C_PROD { get; set; } = string.Empty;
        public int? N_LOTE { get; set; }
        public int? N_DOCTO { get; set; }
        public decimal? QUANTIDADE { get; set; }
        public string? LOTE_OBR { get; set; }
        public string? ENDERECO { get; set; }
        public int? ROMANEIO_EMB { get; set; }
        /// <summary>
        /// An int?, while Etiqueta.Ativa is a plain int, so a null needs a value when copied
        /// across.
        /// </summary>
        public int? ATIVA { get; set; }
        public DateTime? DATA_CRIACAO { get; set; }
        public string? USUARIO { get; set; }
        public DateTime? BAIXA { get; set; }
    }
}
