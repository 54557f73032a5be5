/*
 * REFERENCIA, DEPOSITO, AREA and CONTAGEM carry no key attribute; FIM is the only nullable column,
 * and VALIDARLOCAL pairs with ValidarLocal in Local and EndReferenciaDto.
 */
namespace Domain.Entities
{
    public class TB_STATUS_INV
    {
        public string REFERENCIA { get; set; } = string.Empty;
        public int DEPOSITO { get; set; }
        public string AREA { get; set; } = string.Empty;
        public int CONTAGEM { get; set; }
        public int ST_CONTAGEM { get; set; }
        public DateTime? FIM { get; set; }
        public int QT_ETIQUETA { get; set; }
        public bool VALIDARLOCAL { get; set; }
    }
}
