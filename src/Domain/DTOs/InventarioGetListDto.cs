/*
 * Carries seven of InventarioDto's fields under the same names; Referencia and Origem are nullable
 * here though non-null there.
 */
namespace Domain.DTOs
{
    public class InventarioGetListDto
    {
        public string? Referencia { get; set; }
        public string? Origem { get; set; }
        public string? Usuario { get; set; }
        public int Registro { get; set; }
        public int Contagem { get; set; }
        public int Deposito { get; set; }
        public string? Setor { get; set; }
    }
}
