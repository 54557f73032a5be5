/*
 * Declares the deposit queries: the inventory reference record and the deposit list, each wrapped
 * in ApiDataService.
 */
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IDepositoService
    {
        Task<ApiDataService<TB_REF_INVENTARIO>> GetRefAsync();
        Task<ApiDataService<List<Depositos>>> GetDepositoEndNameAsync();

    }
}
