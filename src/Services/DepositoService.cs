/*
 * Reads the default inventory reference and the deposit/address list through the EF Core context,
 * and wraps every result in ApiDataService instead of throwing. GetRefAsync delegates to a static
 * helper, so the same lookup can run against any IQueryable source. GetDepositoEndNameAsync runs
 * two no-tracking queries, one for deposit names from FILI and one for active addresses from
 * TB_ENDER. It then joins the two in memory into Depositos, each with its address list. Exceptions
 * in either method are caught and returned as error results.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PRINOVEL.Services
{
    public class DepositoService : IDepositoService
    {
        private readonly AppDbContextOmega _context;

        public DepositoService(AppDbContextOmega context)
        {
            _context = context;
        }

        public Task<ApiDataService<TB_REF_INVENTARIO>> GetRefAsync()
        {
            return GetRefPadraoAsync(_context.TB_REF_INVENTARIO);
        }

        /// <summary>
        /// The default reference is the one marked PADRAO = 1. DepositoTesteService reads it the
        /// same way from OmegaTeste.
        /// </summary>
        internal static async Task<ApiDataService<TB_REF_INVENTARIO>> GetRefPadraoAsync(IQueryable<TB_REF_INVENTARIO> referencias)
        {
            try
            {
                // FirstOrDefaultAsync takes the first match, and nothing orders the rows, so if
                // several rows have PADRAO == 1 there is no rule for which one is returned.
                var referencia = await referencias.AsNoTracking().FirstOrDefaultAsync(r => r.PADRAO == 1);
                if (referencia == null)
                {
                    return new ApiDataService<TB_REF_INVENTARIO> { IsError = true, MessageError = "Nenhuma referência padrão encontrada." };
                }
                return new ApiDataService<TB_REF_INVENTARIO> { Data = referencia };
            }
            catch (Exception ex)
            {
                return new ApiDataService<TB_REF_INVENTARIO> { IsError = true, MessageError = ex.Message };
            }
        }

        public async Task<ApiDataService<List<Depositos>>> GetDepositoEndNameAsync()
        {
            try
            {
                var fil = _context.FILI.AsNoTracking()
                    .Where((f) => f.EMPRESA == 231
                    && f.FILIAL == 1
                    && f.ESTAB == 1
                    );

                // Distinct runs over the pair, so a deposit listed under two different names gives
                // two entries, and each gets the same address list.
                var depositosDistintos = await fil
                    .Select(f => new { f.DEPOSITO, f.NOME })
                    .Distinct()
                    .ToListAsync();

                // Addresses are loaded once, sorted by ENDERECO and filtered per deposit in memory
                // below, so each deposit's list keeps this order.
                var enderecos = await _context.TB_ENDER
                    .AsNoTracking()
                    .Where(d => d.FL_ATIVO == 'S' && d.EMPFIL == 2310001 && d.ESTAB == 1)
                    .OrderBy(x => x.ENDERECO)
                    .ToListAsync();


                var depositosRetorno = new List<Depositos>();

                foreach (var item in depositosDistintos)
                {
                    // Deposits with no active address are left out of the result.
                    if (enderecos.Any(x => x.DEPOSITO == item.DEPOSITO))
                    {
                        // An address with a non-blank RUA gets a Ruas whose Nome is the first
                        // character of ENDERECO, e.g. "A12" gives "A"; otherwise Ruas is null.
                        var listaEnderecos = enderecos
                            .Where(ed => ed.DEPOSITO == item.DEPOSITO)
                            .Select(ed => new Enderecos
                            {
                                Nome = ed.ENDERECO,
                                TemRua = !string.IsNullOrWhiteSpace(ed.RUA),
                                Ruas = !string.IsNullOrWhiteSpace(ed.RUA) ? new Ruas
                                {
                                    Nome = ed.ENDERECO.Substring(0, 1)
                                } : null
                            }).ToList();

                        // True when at least one of the deposit's addresses has a non-blank RUA.
                        var temRua = enderecos.Where(r => r.DEPOSITO == item.DEPOSITO)
                                              .Any(x => !string.IsNullOrWhiteSpace(x.RUA));

                        depositosRetorno.Add(new Depositos
                        {
                            Deposito = item.DEPOSITO,
                            Nome = item.NOME,
                            Enderecos = listaEnderecos,
                            TemRua = temRua
                        });
                    }
                }

                // On success IsError stays false but MessageError still holds a message, so
                // callers must read IsError to tell the outcome.
                return new ApiDataService<List<Depositos>>
                {
                    Data = depositosRetorno,
                    MessageError = "Lista de endereço criada com sucesso"
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<List<Depositos>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar depósitos: {ex.Message}"
                };
            }
        }
    }
}
