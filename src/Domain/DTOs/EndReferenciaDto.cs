/*
 * Its fields carry the names of Deposito and Local in Domain.Models flattened into one row, with
 * the texts nullable.
 */
namespace Domain.DTOs
{
    public class EndReferenciaDto
    {
        public int DepositoId { get; set; }
        public string? DepositoNome { get; set; }
        public string? Local { get; set; }
        public string? Referencia { get; set; }
        public int ContagemAtual { get; set; }
        public bool ValidarLocal { get; set; }
        public int QtdEtiqueta { get; set; }
    }
}
