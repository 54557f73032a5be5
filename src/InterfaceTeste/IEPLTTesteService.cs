/*
 * Test-side copy of IEPLTService's single filtered query; these defaults apply when code calls
 * through this interface.
 */
using Domain.Entities.Views;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.InterfaceTeste
{
    public interface IEPLTTesteService
    {
        Task<ApiDataService<IEnumerable<VW_EPLT>>> Get_VWEPLT_Async(
            string empfil = "2310001",
            int? estab = 1,
            short? deposito = null,
            string? cprod = null,
            string? lote = null);


    }
}
