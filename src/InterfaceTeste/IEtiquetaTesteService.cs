/*
 * Test-side counterpart of IEtiquetaService covering label posting, lookups, create, update,
 * delete, activation toggling, lot and product lists, addressing and write-off; every call returns
 * its value inside ApiDataService.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;

namespace PRINOVEL.InterfaceTeste
{
    public interface IEtiquetaTesteService
    {
        /// <summary>
        /// Posting takes a DTO and returns the InventarioEtiqueta model, not the TB_ETIQUETA entity
        /// used by the create, update and list calls.
        /// </summary>
        Task<ApiDataService<InventarioEtiqueta>> PostEtiquetaAsync(InventarioEtiquetaDto data);
        Task<ApiDataService<EnderecamentoEtiqueta>> GetByIdAsync(long id);
        Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAllAsync();
        Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAtivasAsync();
        Task<ApiDataService<TB_ETIQUETA>> CreateAsync(TB_ETIQUETA etiqueta);
        Task<ApiDataService<TB_ETIQUETA>> UpdateAsync(TB_ETIQUETA etiqueta);
        Task<ApiDataService<bool>> DeleteAsync(long id);
        Task<ApiDataService<bool>> ToggleAtivaAsync(long id);
        Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByLoteAsync(int lote);
        Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByProdutoAsync(string codigoProduto);
        Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetEtiquetasUltimosDiasAsync(long dias);
        /// <summary>
        /// Takes only id and deposit; the IEtiquetaService version also requires a transfer type,
        /// so the two interfaces are not interchangeable for this call.
        /// </summary>
        Task<ApiDataService<EnderecamentoEtiqueta>> GetEtiquetaByDepIdAsync(long id, int depos);
        Task<ApiDataService<int>> GetLoteAsync(long id);
        Task<ApiDataService<bool>> GravarEnderecamentoAsync(EnderecamentoEtiquetaDto dto);
        Task<ApiDataService<bool>> BaixarEtiquetaAsync(long idEtiqueta, int deposito);
    }
}
