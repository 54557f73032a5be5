/*
 * Each call goes through ApiViewModel, so failures come back as envelopes. Create and update send
 * the same ToRegistro result and differ only in method and route.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Shared;
using PRINOVEL.Repositories;

namespace PRINOVEL.Components.ViewModels
{
    /// <summary>
    /// The gate page's calls to api/PortariaRegistro. The page registers collaborators only.
    /// </summary>
    public class PortariaRegistroViewModel : ApiViewModel
    {
        public PortariaRegistroViewModel(HttpClient httpClient, ITokenStorage tokenStorage) : base(httpClient, tokenStorage) { }

        /// <summary>
        /// A GET with no body, sent with the same bearer token as the other calls.
        /// </summary>
        public Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetAtivosAsync() =>
            SendAsync<IEnumerable<PortariaRegistro>>(HttpMethod.Get, "api/PortariaRegistro/GetAtivos");

        /// <summary>
        /// RegistroID is sent as the form holds it, 0 for a form whose id was never set.
        /// </summary>
        public Task<ApiDataService<PortariaRegistro>> PostPortariaRegistroColaboradorAsync(PortariaRegistroColaboradorDto dto) =>
            SendAsync<PortariaRegistro>(HttpMethod.Post, "api/PortariaRegistro/PostCreate", ToRegistro(dto));

        /// <summary>
        /// TIPO goes as Colaborador and DATACADASTRO as DateTime.MinValue, since ToRegistro never
        /// sets it.
        /// </summary>
        public Task<ApiDataService<PortariaRegistro>> PutPortariaRegistroColaboradorAsync(PortariaRegistroColaboradorDto dto) =>
            SendAsync<PortariaRegistro>(HttpMethod.Put, "api/PortariaRegistro/PutUpdate", ToRegistro(dto));

        /// <summary>
        /// Only the id travels, in the route; no body is sent.
        /// </summary>
        public Task<ApiDataService<bool>> PatchPortariaRegistroColaboradorAsync(int id) =>
            SendAsync<bool>(HttpMethod.Patch, $"api/PortariaRegistro/ToggleAtivo/{id}");

        /// <summary>
        /// UpdateAsync copies every value it gets, so ATIVO travels as true.
        /// </summary>
        private static PortariaRegistro ToRegistro(PortariaRegistroColaboradorDto dto) => new()
        {
            REGISTROID = dto.RegistroID,
            MATRICULA = dto.Matricula,
            DOCUMENTO = dto.Documento,
            COLABORADOR_CONDUTOR = dto.ColaboradorCondutor,
            DEPARTAMENTO_EMPRESA = dto.DepartamentoEmpresa,
            TIPO = TipoRegistroPortaria.Colaborador,
            ATIVO = true
        };
    }
}
