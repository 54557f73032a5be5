/*
 * Declares address operations: posting an address, several validation and search calls that return
 * a bool, lookup of one address within a deposit, and a list of addresses for a deposit and
 * location string, each result wrapped in ApiDataService.
 */
using Domain.Models;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IEnderecoService
    {
        Task<ApiDataService<List<Endereco>>> PostEnderecoAsync(Endereco endereco);
        Task<ApiDataService<bool>> PostValidateEnderecoAsync(Endereco endereco);
        Task<ApiDataService<Endereco>> GetByEnderecoDepositoAsync(int deposito, string endereco);
        Task<ApiDataService<bool>> PostValidarEnderecoPorDepositoRuaAsync(Endereco endereco);
        Task<ApiDataService<bool>> PostValidarEnderecoAsync(int deposito, string endereco);
        Task<ApiDataService<bool>> PostBuscarEnderecoAsync(int deposito, string endereco, string codigoProduto);
        Task<ApiDataService<List<Endereco>>> GetEnderecoByDepositoEndLocalAsync(int deposito, string local);


    }
}
