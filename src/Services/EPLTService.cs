/*
 * Reads lot balances from the VW_EPLT view of the Omega context. Get_VWEPLT_Async passes the
 * context's set to FiltrarAsync, which narrows the query one argument at a time, runs it, and
 * wraps the rows or an error in an ApiDataService envelope. FiltrarAsync takes any IQueryable, so
 * other services can reuse it on another database.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Entities.Views;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Services
{
    public class EPLTService : IEPLTService
    {
        private readonly AppDbContextOmega _context;

        public EPLTService(AppDbContextOmega context)
        {
            _context = context;
        }

        /// <summary>
        /// Called without arguments, it still filters EMP_FIL to 2310001 and ESTAB to 1; a caller
        /// must pass null or empty to drop those filters.
        /// </summary>
        public Task<ApiDataService<IEnumerable<VW_EPLT>>> Get_VWEPLT_Async(string empfil = "2310001", int? estab = 1, short? deposito = null, string? cprod = null, string? lote = null)
        {
            return FiltrarAsync(_context.VW_EPLT, empfil, estab, deposito, cprod, lote);
        }

        /// <summary>
        /// Lot balances filtered by each argument given; an argument left null or empty does not
        /// filter. EPLTTesteService runs the same query on OmegaTeste.
        /// </summary>
        internal static async Task<ApiDataService<IEnumerable<VW_EPLT>>> FiltrarAsync(IQueryable<VW_EPLT> query, string? empfil, int? estab, short? deposito, string? cprod, string? lote)
        {
            try
            {
                query = query.AsNoTracking();
                if (!string.IsNullOrWhiteSpace(empfil))
                {
                    // A non-numeric value such as "abc" throws FormatException and gets the format
                    // message below. A number too large for int throws OverflowException and falls
                    // to the general catch.
                    var iEmpfil = int.Parse(empfil);
                    query = query.Where(e => e.EMP_FIL == iEmpfil);
                }
                if (estab.HasValue)
                    query = query.Where(e => e.ESTAB == estab.Value);
                if (deposito.HasValue)
                    query = query.Where(e => e.DEPOSITO == deposito.Value);
                if (!string.IsNullOrWhiteSpace(cprod))
                    query = query.Where(e => e.C_PROD == cprod);
                if (!string.IsNullOrWhiteSpace(lote))
                {
                    var iLote = int.Parse(lote);
                    query = query.Where(e => e.LOTE == iLote);
                }

                // The query runs only here, so a parse failure above is raised before the database
                // is reached.
                var lotes = await query.ToListAsync();
                // No matching rows is reported as an error, not as an empty list.
                if (!lotes.Any())
                {
                    return new ApiDataService<IEnumerable<VW_EPLT>> { IsError = true, MessageError = "Nenhum lote encontrado para os parâmetros informados." };
                }
                return new ApiDataService<IEnumerable<VW_EPLT>> { Data = lotes };
            }
            catch (FormatException)
            {
                return new ApiDataService<IEnumerable<VW_EPLT>> { IsError = true, MessageError = "Formato inválido para algum dos parâmetros informados." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<VW_EPLT>> { IsError = true, MessageError = $"Erro ao buscar lotes: {ex.Message}" };
            }
        }
    }
}
