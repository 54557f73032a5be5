/*
 * Lote is an int here, while TB_ETIQUETA's N_LOTE and InventarioDto's NumLote are int?.
 */
namespace Domain.Entities.Views
{
    public class VW_LOTE_ATIVO_FECHAMENTO
    {
        public string CProd { get; set; } = string.Empty;
        public int Deposito { get; set; }
        public int Lote { get; set; }
        public string? SituacaoTributaria { get; set; }
    }
}
