/*
 * Test-side counterpart of IInventarioService with the same five operations: reference lookup,
 * starting a count for a deposit, listing counts from a filter DTO, and posting or deleting an
 * inventory entry.
 */
using Domain.DTOs;
using Domain.Models;
using Domain.Shared;

namespace PRINOVEL.InterfaceTeste
{
    public interface IInventarioTesteService
    {
        Task<ApiDataService<EndReferencia>> GetRefAsync();
        Task<ApiDataService<EndReferenciaDto>> GetStartContagemAsync(int deposito, string nome, string local, string referencia, int contagem);
        Task<ApiDataService<List<InventarioDto>>> GetAllContagemUserAsync(InventarioGetListDto data);
        Task<ApiDataService<InventarioDto>> PostInventarioAsync(InventarioDto data);
        Task<ApiDataService<bool>> DeleteInventarioAsync(InventarioDto data);
    }
}
