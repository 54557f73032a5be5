using Domain.DTOs;

namespace PRINOVEL.Components
{
    /// <summary>
    /// The signed-in user of this circuit: filled by the login page, read by the layout and menu.
    /// </summary>
    public class SessionState
    {
        public int Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public List<PermissaoUsuarioDto> MenuItemsUsers { get; set; } = new();
    }
}
