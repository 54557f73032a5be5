/*
 * Declares inventory counting operations: fetch the reference, start a count from deposit, name,
 * location, reference and count number, list counts from a filter DTO, and post or delete an
 * InventarioDto.
 */
using Domain.DTOs;
using Domain.Models;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IInventarioService
    {
        Task<ApiDataService<EndReferencia>> GetRefAsync();
        Task<ApiDataService<EndReferenciaDto>> GetStartContagemAsync(int deposito, string nome, string local, string referencia, int contagem);
        Task<ApiDataService<List<InventarioDto>>> GetAllContagemUserAsync(InventarioGetListDto data);
        Task<ApiDataService<InventarioDto>> PostInventarioAsync(InventarioDto data);
        Task<ApiDataService<bool>> DeleteInventarioAsync(InventarioDto data);
    }
}
