/*
 * Builds deposit and address listings from the test database context that is injected into this
 * service and shared by all its methods. GetRefAsync hands the TB_REF_INVENTARIO set to the static
 * helper DepositoService.GetRefPadraoAsync and returns its result. GetDepositoEndNameAsync reads
 * distinct deposit and name pairs from FILI, then queries TB_ENDER once for each deposit to attach
 * that deposit's active addresses. Any exception is caught and returned as an ApiDataService with
 * IsError set and the exception message.
 */
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PRINOVEL.ServiceTeste
{
    public class DepositoTesteService : IDepositoTesteService
    {
        private readonly AppDbContextOmegaTeste _context; // inject your DbContext via constructor

        public DepositoTesteService(AppDbContextOmegaTeste context)
        {
            _context = context;
        }

        public Task<ApiDataService<TB_REF_INVENTARIO>> GetRefAsync()
        {
            return PRINOVEL.Services.DepositoService.GetRefPadraoAsync(_context.TB_REF_INVENTARIO);
        }

        public async Task<ApiDataService<List<Depositos>>> GetDepositoEndNameAsync()
        {

            try
            {
                // The company, branch and establishment values are fixed literals, so only rows
                // matching all three are listed.
                var depos = await _context.FILI
                    .Where(f => f.EMPRESA == 231 && f.FILIAL == 1 && f.ESTAB == 1)
                    .Select(f => new { f.DEPOSITO, f.NOME })
                    .Distinct()
                    .ToListAsync();
                var deposito = new List<Depositos>();

                foreach (var item in depos)
                {
                    // This runs inside the loop, so it costs one database round trip per deposit.
                    var ende = await _context.TB_ENDER
                    .Where(d => d.DEPOSITO == item.DEPOSITO
                    && d.FL_ATIVO != null && d.FL_ATIVO == 'S')
                    .ToListAsync();

                    var depodet = new Depositos()
                    {
                        Deposito = item.DEPOSITO,
                        Nome = item.NOME,
                        Enderecos = new List<Enderecos>()
                    };

                    foreach (var end in ende)
                    {
                        // Addresses are deduplicated by ENDERECO, and the first row seen sets the
                        // street. For rows (A, R1), (A, R2), (B, empty), the result is A with
                        // street R1 and TemRua true, plus B with no Ruas; R2 is dropped.
                        var existingEnd = depodet.Enderecos.FirstOrDefault(e => e.Nome == end.ENDERECO);
                        if (existingEnd == null)
                        {
                            existingEnd = new Enderecos
                            {
                                Nome = end.ENDERECO,
                                TemRua = !string.IsNullOrEmpty(end.RUA),
                                Ruas = string.IsNullOrEmpty(end.RUA) ? null : new Ruas() { Nome = end.RUA },
                            };
                            depodet.Enderecos.Add(existingEnd);
                        }
                        // This is recomputed after every address row. A deposit with no active
                        // addresses never reaches it and keeps the default from Depositos.
                        depodet.TemRua = depodet.Enderecos.Any(e => e.TemRua);
                    }

                    deposito.Add(depodet);
                }
                return new ApiDataService<List<Depositos>>
                {
                    Data = deposito,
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

        public async Task<ActionResult> GetDepositoAsync()
        {
            try
            {
                // DEPOSITO 0 is excluded, and the rows are ordered by deposit number.
                var filiais = await _context.FILI
                    .Where(fl => fl.FILIAL == 1 
                    && fl.ESTAB == 1 && fl.EMPRESA == 231
                    &&  fl.DEPOSITO != 0)
                    .OrderBy(fl => fl.DEPOSITO)
                    .ToListAsync();

                var listadepositos = new List<Deposito>();
            }
            catch (Exception)
            {

                throw;
            }

            throw new NotImplementedException();
        }
    }
}
