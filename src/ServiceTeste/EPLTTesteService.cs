/*
 * Serves lot balances from the OmegaTeste context by handing its VW_EPLT set to
 * EPLTService.FiltrarAsync, so both databases share one filter and the same error messages.
 */
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using PRINOVEL.Services;
using Domain.Entities.Views;
using Domain.Shared;

namespace PRINOVEL.ServiceTeste
{
    public class EPLTTesteService : IEPLTTesteService
    {
        private readonly AppDbContextOmegaTeste _context;

        public EPLTTesteService(AppDbContextOmegaTeste context)
        {
            _context = context;
        }

        public Task<ApiDataService<IEnumerable<VW_EPLT>>> Get_VWEPLT_Async(string empfil = "2310001", int? estab = 1, short? deposito = null, string? cprod = null, string? lote = null)
        {
            return EPLTService.FiltrarAsync(_context.VW_EPLT, empfil, estab, deposito, cprod, lote);
        }
    }
}
