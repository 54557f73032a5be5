namespace Domain.Models
{
    /// <summary>
    /// The addressing screen of one label: its balances and the active labels of its lot.
    /// </summary>
    public class EnderecamentoEtiqueta
    {
        public List<Etiqueta> Etiquetas { get; set; } = new();
        public long Etiqueta { get; set; }
        public int Estab { get; set; }
        public string? EmpFil { get; set; }
        public int Deposito { get; set; }
        public string? Endereco { get; set; }
        public int? LoteOF { get; set; }
        public string Codigo { get; set; } = string.Empty;
        public decimal QtdAEnderecar { get; set; }
        public decimal SaldoDispLote { get; set; }
        public decimal SaldoEnderecado { get; set; }
        public decimal SaldoAEnderecar { get; set; }
        public string? Prateleira { get; set; }
        public int Ativa { get; set; }
        public string? TipoLocal { get; set; }
    }
}
