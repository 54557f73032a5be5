/*
 * Only ID, ORIGEM, REFERENCIA, CONTAGEM, FICHA, SEQ and FINALIZADA are non-null; every other
 * column is nullable, so an unread value is null rather than 0.
 */
namespace Domain.Entities
{
    public class TB_INV
    {
        public long ID { get; set; }
        public string ORIGEM { get; set; } = string.Empty;
        public string REFERENCIA { get; set; } = string.Empty;
        public int CONTAGEM { get; set; }
        public int FICHA { get; set; }
        public int SEQ { get; set; }
        public string? LOTE { get; set; }
        public int? OS { get; set; }
        public decimal? QTDE { get; set; }
        public decimal? QTDE_2 { get; set; }
        public string? COD_ITEM { get; set; }
        public string? SETOR { get; set; }
        public string? USUARIO { get; set; }
        public int? EMPRESA { get; set; }
        public int? FILIAL { get; set; }
        public int? ESTAB { get; set; }
        public int? DEPOSITO { get; set; }
        /// <summary>
        /// A char? here, while InventarioDto.LotObrig is a plain char.
        /// </summary>
        public char? LOTE_OBRIG { get; set; }
        public int? DOCTO { get; set; }
        /// <summary>
        /// An int, not a bool, 0 unless set.
        /// </summary>
        public int FINALIZADA { get; set; }
        public string? OBS { get; set; }
        public DateTime? DT_INCL { get; set; }
    }
}
