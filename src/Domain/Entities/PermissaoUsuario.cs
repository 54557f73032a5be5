using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    /// <summary>
    /// One permission of a user: IdCod is the code of a Modulos value.
    /// </summary>
    public class PermissaoUsuario
    {
        [Key]
        public int IdRegistro { get; set; }
        public int IdUsuario { get; set; }
        public int IdCod { get; set; }
        public int IdPermissao { get; set; }
        public int Nivel { get; set; }
    }
}
