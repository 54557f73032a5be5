/*
 * Declares operations on ESTQ stock records: lookup, create, update and delete keyed by empFil,
 * estab, deposito and cProd, list queries by product, group, establishment and product type, and
 * string-returning address checks, all wrapped in ApiDataService.
 */
using Domain.Entities;
using Domain.Shared;

namespace PRINOVEL.Interfaces
{
    public interface IESTQService
    {
        Task<ApiDataService<ESTQ>> GetByIdAsync(int empFil, short estab, short deposito, string cProd);
        Task<ApiDataService<ESTQ>> CreateAsync(ESTQ estq);
        Task<ApiDataService<ESTQ>> UpdateAsync(ESTQ estq);
        Task<ApiDataService<bool>> DeleteAsync(int empFil, short estab, short deposito, string cProd);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetAllAsync();
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByProdutoAsync(string cProd);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByGrupoAsync(int grupo);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByEstabelecimentoAsync(short estab, short deposito);
        Task<ApiDataService<IEnumerable<ESTQ>>> GetByTipoProdutoAsync(string tipoProd);
        Task<ApiDataService<string>> ValidarSeEnderecoFixoOuDinamicoAsync(int empFil, short estab, short deposito, string cProd);
        /// <summary>
        /// Unlike GetByIdAsync, every key here is optional, with the same defaults as the VW_EPLT
        /// query.
        /// </summary>
        Task<ApiDataService<string>> GetEnderecoFixoByCProdAsync(string empfil = "2310001", int? estab = 1, short? deposito = null, string? cprod = null);
    }
}
