/*
 * Builds the layout's menu tree from a user's permission rows; hidden items stay in the tree with
 * IsVisible false instead of being left out.
 */
using Domain.DTOs;
using Domain.Enums;
using MudBlazor;

namespace PRINOVEL.Components.Layout.Menu
{
    /// <summary>
    /// The catalog of the app's pages. A page is visible when the permissions hold its module's
    /// code, a group when one of its pages is.
    /// </summary>
    public static class MenuBuilder
    {
        public static List<MenuItem> BuildMenu(List<PermissaoUsuarioDto> permissoes)
        {
            // Duplicate codes collapse in the set, and a null list throws in Select.
            var codigos = permissoes.Select(p => p.IdCod).ToHashSet();

            // For example, a row with IdCod 201 makes the page for Modulos.PlacaAvisos visible.
            MenuItem Pagina(string text, string icon, string url, Modulos modulo) =>
                new() { Text = text, Icon = icon, Url = url, IsVisible = codigos.Contains((int)modulo) };

            // Children are built first as arguments, so their IsVisible is already set; with only
            // 301 held, Auditoria shows just its first page.
            MenuItem Grupo(string text, string icon, params MenuItem[] paginas) =>
                new() { Text = text, Icon = icon, IsContainer = true, Children = paginas.ToList(), IsVisible = paginas.Any(p => p.IsVisible) };

            // A new list on every call, so a rebuilt menu reflects the current permissions.
            return new List<MenuItem>
            {
                Grupo("Portaria", Icons.Material.Filled.Security,
                    Pagina("Entrada e saída", Icons.Material.Filled.TransferWithinAStation, "/portaria/entryexitperson", Modulos.PortariaRegistroGetAtivos)),
                Grupo("WMS", Icons.Material.Filled.Warehouse,
                    Pagina("Placa de avisos", Icons.Material.Filled.Print, "/wms/logistica/placa-aviso", Modulos.PlacaAvisos)),
                Grupo("Auditoria", Icons.Material.Filled.FactCheck,
                    Pagina("Enviar e-mail", Icons.Material.Filled.Send, "/auditoria/send-email", Modulos.AuditoriaEnviarEmail),
                    Pagina("E-mails enviados", Icons.Material.Filled.MarkEmailRead, "/auditoria/emails", Modulos.AuditoriaEmails))
            };
        }
    }
}
