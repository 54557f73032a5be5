/*
 * Declares label operations: posting inventory labels from a DTO, create, update and delete on
 * TB_ETIQUETA records, activation toggling, lists by lot, product or recent days, deposit-specific
 * lookup, lot retrieval, recording addressing and writing a label off at a deposit.
 */
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IEtiquetaService
    {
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
        /// Adds a transfer-type argument that IEtiquetaTesteService's version does not take, so an
        /// implementation of one cannot satisfy the other.
        /// </summary>
        Task<ApiDataService<EnderecamentoEtiqueta>> GetEtiquetaByDepIdAsync(long id, int depos, int typeTransferencia);
        /// <summary>
        /// Returns an int for a label id, the same type GetByLoteAsync takes.
        /// </summary>
        Task<ApiDataService<int>> GetLoteAsync(long id);
        Task<ApiDataService<bool>> GravarEnderecamentoAsync(EnderecamentoEtiquetaDto dto);
        Task<ApiDataService<bool>> BaixarEtiquetaAsync(long idEtiqueta, int deposito);
    }
}
