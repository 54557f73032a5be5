/*
 * Test-side copy of IDepositoService, with the same two operations and result wrappers.
 */
using Domain.Entities;
using Domain.Models;
using Domain.Shared;

namespace PRINOVEL.InterfaceTeste
{
    public interface IDepositoTesteService
    {
        Task<ApiDataService<TB_REF_INVENTARIO>> GetRefAsync();
        Task<ApiDataService<List<Depositos>>> GetDepositoEndNameAsync();

    }
}
