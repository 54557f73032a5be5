/*
 * Label as a long with deposit, Endereco (empty unless set) and a decimal Quantidade; LoteOF is
 * optional and TypeTransferencia a bare int.
 */
namespace Domain.DTOs
{
    public class EnderecamentoEtiquetaDto
    {
        public long Etiqueta { get; set; }
        public int Deposito { get; set; }
        public string Endereco { get; set; } = string.Empty;
        public decimal Quantidade { get; set; }
        public int TypeTransferencia { get; set; }
        public int? LoteOF { get; set; }
    }
}
