namespace Domain.Models.ReportManagerDesigner
{
    /// <summary>
    /// The sign types of the notice-sign page: the value selected in its list and the title.
    /// </summary>
    public class PlacaDeAviso
    {
        public List<(int, string)> PlacaDeAvisoList { get; } = new()
        {
            (1, "Formagás"),
            (2, "Posição"),
            (3, "Identificação de Itens"),
            (4, "Local de Estoque")
        };
    }
}
