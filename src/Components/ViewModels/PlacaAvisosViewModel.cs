/*
 * Posts the notice-sign design to api/ReportManagerDesigner/Post through ApiViewModel, copying
 * Pelrotia's five texts into a Formagas body; Data comes back as an int.
 */
using Domain.Models.ReportManagerDesigner;
using Domain.Shared;
using PRINOVEL.Repositories;

namespace PRINOVEL.Components.ViewModels
{
    public class PlacaAvisosViewModel : ApiViewModel
    {
        public PlacaAvisosViewModel(HttpClient httpClient, ITokenStorage tokenStorage) : base(httpClient, tokenStorage) { }

        /// <summary>
        /// A text added to both types must also be copied here.
        /// </summary>
        public Task<ApiDataService<int>> PostPlacaAvisoPelrotiaAsync(Pelrotia pelrotia) =>
            SendAsync<int>(HttpMethod.Post, "api/ReportManagerDesigner/Post", new Formagas
            {
                Descricao = pelrotia.Descricao,
                Cabecalho = pelrotia.Cabecalho,
                Corpo = pelrotia.Corpo,
                Rodape1 = pelrotia.Rodape1,
                Rodape2 = pelrotia.Rodape2
            });
    }
}
