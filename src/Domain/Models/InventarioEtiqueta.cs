/*
 * Etiqueta is an int here, while TB_ETIQUETA and InventarioEtiquetaDto use long; LoteObrigatorio
 * is a bool where other types hold a character or string.
 */
namespace Domain.Models
{
    public class InventarioEtiqueta
    {
        public int Etiqueta { get; set; }
        public string Produto { get; set; } = string.Empty;
        public int? NumDocto { get; set; }
        public int? NumLote { get; set; }
        public decimal? Quantidade { get; set; }
        public bool LoteObrigatorio { get; set; }
        public string? EnderecoFixo { get; set; }
    }
}
