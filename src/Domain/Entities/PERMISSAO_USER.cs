using System.ComponentModel.DataAnnotations;
namespace Domain.Entities
{
    /// <summary>
    /// Permission table of the user database. No code reads its columns; the menu and the module
    /// checks read PermissaoUsuario.
    /// </summary>
    public class PERMISSAO_USER
    {
        [Key]
        public int ID { get; set; }
    }
}
