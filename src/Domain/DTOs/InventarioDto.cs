/*
 * Most fields are non-null with defaults, so an unset number reads 0 and an unset text reads empty
 * rather than null.
 */
namespace Domain.DTOs
{
    /// <summary>
    /// One line of an inventory count, as the mobile client sends and reads it.
    /// </summary>
    public class InventarioDto
    {
        /// <summary>
        /// Etiqueta is an int?, while TB_ETIQUETA and InventarioEtiquetaDto hold labels as long, so
        /// a number above 2147483647 cannot be carried here.
        /// </summary>
        public int? Etiqueta { get; set; }
        public string Origem { get; set; } = string.Empty;
        public string Referencia { get; set; } = string.Empty;
        public int Contagem { get; set; }
        public int Ficha { get; set; }
        public int Sequencia { get; set; }
        public string? Lote { get; set; }
        public int? NumLote { get; set; }
        public decimal Quantidade { get; set; }
        public decimal Quantidade2 { get; set; }
        public string CodItem { get; set; } = string.Empty;
        public string? Setor { get; set; }
        public string? Usuario { get; set; }
        public int Registro { get; set; }
        public int Empresa { get; set; }
        public int Filial { get; set; }
        public int Estab { get; set; }
        public int Deposito { get; set; }
        /// <summary>
        /// A plain char, the null character unless set.
        /// </summary>
        public char LotObrig { get; set; }
        public int Docto { get; set; }
        public string? Observacao { get; set; }
        public DateTime? DtInclusao { get; set; }
    }
}
