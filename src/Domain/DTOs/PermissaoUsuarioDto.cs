/*
 * Same five int fields as the PermissaoUsuario entity; MenuBuilder reads only IdCod.
 */
namespace Domain.DTOs
{
    public class PermissaoUsuarioDto
    {
        public int IdCod { get; set; }
        public int IdRegistro { get; set; }
        public int IdUsuario { get; set; }
        public int IdPermissao { get; set; }
        public int Nivel { get; set; }
    }
}
