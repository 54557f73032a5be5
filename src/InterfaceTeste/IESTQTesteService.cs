/*
 * Test-side counterpart of IESTQService with the same stock record operations, keyed by empFil,
 * estab, deposito and cProd, plus filtered lists and a string-returning check. It has no
 * GetEnderecoFixoByCProdAsync, so an implementation of this interface cannot stand in where that
 * call is needed.
 */
using Domain.Entities;
using Domain.Shared;

namespace PRINOVEL.InterfaceTeste
{
    public interface IESTQTesteService
    {
        Task<ApiDataService<ESTQ>> GetByIdAsync(int empFil, short estab, short deposito, string cProd);
        Task<ApiDataService<ESTQ>> CreateAsync(ESTQ estq);
        Task<ApiDataService<ESTQ>> UpdateAsync(ESTQ estq);
        /// <summary>
        /// Reports the outcome as a bool inside the wrapper instead of returning the removed
        /// record.
        /// </summary>
        Task<ApiDataService<bool>> DeleteAsync(int empFil, short estab, short deposito, string cProd);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetAllAsync();
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByProdutoAsync(string cProd);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByGrupoAsync(int grupo);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByEstabelecimentoAsync(short estab, short deposito);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByTipoProdutoAsync(string tipoProd);
        Task<ApiDataService<string>> ValidarSeEnderecoFixoOuDinamicoAsync(int empFil, short estab, short deposito, string cProd);
    }
}
