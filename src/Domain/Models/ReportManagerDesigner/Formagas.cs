/*
 * Request body of api/ReportManagerDesigner/Post, filled by PlacaAvisosViewModel from a Pelrotia;
 * all five texts default to empty.
 */
namespace Domain.Models.ReportManagerDesigner
{
    public class Formagas
    {
        public string Descricao { get; set; } = string.Empty;
        public string Cabecalho { get; set; } = string.Empty;
        public string Corpo { get; set; } = string.Empty;
        public string Rodape1 { get; set; } = string.Empty;
        public string Rodape2 { get; set; } = string.Empty;
    }
}
