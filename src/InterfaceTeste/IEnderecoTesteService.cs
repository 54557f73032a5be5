/*
 * Test-side counterpart of IEnderecoService: posting an address returns a list, the validation and
 * search calls return a bool, and lookup by deposit and address returns one record. It has no
 * GetEnderecoByDepositoEndLocalAsync.
 */
using Domain.Models;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.InterfaceTeste
{
    public interface IEnderecoTesteService
    {
        Task<ApiDataService<List<Endereco>>> PostEnderecoAsync(Endereco endereco);
        Task<ApiDataService<bool>> PostValidateEnderecoAsync(Endereco endereco);
        Task<ApiDataService<bool>> PostValidarEnderecoPorDepositoRuaAsync(Endereco endereco);
        Task<ApiDataService<bool>> PostValidarEnderecoAsync(int deposito, string endereco);
        Task<ApiDataService<bool>> PostBuscarEnderecoAsync(int deposito, string endereco, string codigoProduto);


        Task<ApiDataService<Endereco>> GetByEnderecoDepositoAsync(int deposito, string endereco);
    }
}
