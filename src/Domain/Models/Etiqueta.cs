/*
 * NumeroEtiqueta is a long like TB_ETIQUETA.ID_ETIQUETA; Ativa is a non-null int where the table's
 * ATIVA is int?, and EmpFil is a string where EMP_FIL is int?.
 */
namespace Domain.Models
{
    public class Etiqueta
    {
        public long NumeroEtiqueta { get; set; }
        public string Codigo { get; set; } = string.Empty;
        public int? Lote { get; set; }
        public int? Docto { get; set; }
        public decimal? Quantidade { get; set; }
        public string? Endereco { get; set; }
        public int? Romaneio { get; set; }
        public int Ativa { get; set; }
        public string? EmpFil { get; set; }
    }
}
