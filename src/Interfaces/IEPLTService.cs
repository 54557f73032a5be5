/*
 * Single query over the VW_EPLT view; deposit, product and lot filters default to null, and these
 * defaults bind at call sites typed as this interface.
 */
using Domain.Entities.Views;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IEPLTService
    {
        Task<ApiDataService<IEnumerable<VW_EPLT>>> Get_VWEPLT_Async(
            string empfil = "2310001",
            int? estab = 1,
            short? deposito = null,
            string? cprod = null,
            string? lote = null);


    }
}
