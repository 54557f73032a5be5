/*
 * Looks up and validates warehouse addresses held in TB_ENDER, and checks ESTQ stock rows for
 * address conflicts, through the one injected EF Core context. Each method runs one or two queries
 * and wraps the outcome in ApiDataService: Data on success, or IsError with a MessageError when
 * nothing matches or an exception is caught. Exceptions are turned into error results, so callers
 * must check IsError. The methods share only the context and need no call order.
 */
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PRINOVEL.ServiceTeste
{
    public class EnderecoTesteService : IEnderecoTesteService
    {
        /// <summary>
        /// Every query in this class goes through this context.
        /// </summary>
        private readonly AppDbContextOmegaTeste _context;

        public EnderecoTesteService(AppDbContextOmegaTeste context)
        {
            _context = context;
        }

        public async Task<ApiDataService<Endereco>> GetByEnderecoDepositoAsync(int deposito, string endereco)
        {
            try
            {
                // Read-only lookup, so change tracking is skipped. This is the only method here
                // that also requires FL_ATIVO to be 'S', so an inactive address reads as not
                // found.
                TB_ENDER? _Endereco = await _context.TB_ENDER
                    .AsNoTracking()
                    .FirstOrDefaultAsync(ed => ed.DEPOSITO.Equals(deposito) && ed.ENDERECO.Equals(endereco) && ed.FL_ATIVO == 'S');

                // When no row matches, Data stays at its default and only the error fields are
                // set.
                if (_Endereco is null) return new ApiDataService<Endereco> { IsError = true, MessageError = "Endereço não encontrado no depósito informado." };
                // Deposito comes from the argument rather than the row; the query filter makes the
                // two equal.
                return new ApiDataService<Endereco>
                {
                    Data = new Endereco
                    {
                        Deposito = deposito,
                        Enderec = _Endereco.ENDERECO,
                        Rua = _Endereco.RUA,
                        Setor = _Endereco.SETOR
                    }
                };
            }
            catch (Exception e)
            {
                // Any database or query failure becomes an error result carrying the raw exception
                // message.
                return new ApiDataService<Endereco>()
                {
                    IsError = true,
                    MessageError = e.Message,
                };
            }
        }

        public async Task<ApiDataService<List<Endereco>>> PostEnderecoAsync(Endereco endereco)
        {
            try
            {
                // Filters only by depósito and rua, so endereco.Enderec is ignored and every
                // address on that street is returned, active or not. The projection to Endereco is
                // part of the query.
                var _Enderecos = await _context.TB_ENDER
                    .Where(ed => ed.DEPOSITO == endereco.Deposito && ed.RUA.Equals(endereco.Rua))
                    .Select(ed => new Endereco()
                    {
                        Deposito = ed.DEPOSITO,
                        Enderec = ed.ENDERECO,
                        Rua = ed.RUA,
                        Setor = ed.SETOR
                    })
                    .ToListAsync();

                // An empty list is reported as an error, not as a successful empty Data.
                if (!_Enderecos.Any())
                {
                    return new ApiDataService<List<Endereco>>
                    {

                        IsError = true,
                        MessageError = "Não foi possível identificar endereço ou local solicitado",

                    };
                }
                return new ApiDataService<List<Endereco>>
                {
                    Data = _Enderecos,

                };
            }
            catch (Exception e)
            {
                // The message prefix is fixed text placed before the exception message.
                return new ApiDataService<List<Endereco>>
                {
                    IsError = true,
                    MessageError = "Ocorreu um erro ao tentar iniciar a contagem: " + e.Message,
                };
            }
        }

        public async Task<ApiDataService<bool>> PostValidateEnderecoAsync(Endereco endereco)
        {
            try
            {
                // Matches on depósito and address code only, with no active-flag filter. The row
                // itself is not used beyond the null check.
                TB_ENDER? _endereco = await _context.TB_ENDER
                    .FirstOrDefaultAsync(ed => ed.DEPOSITO.Equals(endereco.Deposito) && ed.ENDERECO.Equals(endereco.Enderec));

                if (_endereco is null)
                {
                    return new ApiDataService<bool>
                    {

                        IsError = true,
                        MessageError = "Endereço informado não localizado",

                    };
                }
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception e)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = e.Message
                };
            }
        }

        public async Task<ApiDataService<bool>> PostValidarEnderecoPorDepositoRuaAsync(Endereco endereco)
        {
            try
            {
                // Succeeds only if one row matches all three values. For example, depósito 1, rua
                // "A" and address "A-01" fail if "A-01" is stored under rua "B".
                bool verificarEnderecoInformado = await _context.TB_ENDER
                    .AnyAsync(ed => ed.DEPOSITO == endereco.Deposito && ed.RUA.Equals(endereco.Rua) && ed.ENDERECO == endereco.Enderec);

                if (!verificarEnderecoInformado)
                {
                    return new ApiDataService<bool>
                    {

                        IsError = true,
                        MessageError = "Endereço informado não localizado",

                    };
                }
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception e)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = e.Message
                };
            }
        }

        public async Task<ApiDataService<bool>> PostValidarEnderecoAsync(int deposito, string endereco)
        {
            try
            {
                // Same existence test as PostValidateEnderecoAsync, but it takes plain parameters,
                // uses AnyAsync and returns a different error text.
                bool verificaEndereco = await _context.TB_ENDER.AnyAsync(e => e.ENDERECO == endereco && e.DEPOSITO == deposito);
                if (!verificaEndereco)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Endereço informado não localizado no depósito."
                    };
                }
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception e)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Erro ao validar o endereço: " + e.Message
                };
            }
        }

        public async Task<ApiDataService<bool>> PostBuscarEnderecoAsync(int deposito, string endereco, string codigoProduto)
        {
            try
            {
                // The address must exist in the depósito before the stock check runs.
                bool verificaEndereco = await _context.TB_ENDER.AnyAsync(e => e.ENDERECO == endereco && e.DEPOSITO == deposito);
                if (!verificaEndereco)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Endereço informado não localizado no depósito."
                    };
                }
                // ESTQ.Prateleira is compared with the address code to find stock in that depósito
                // held by a different product. For example, if "A-01" holds product "123", a call
                // with codigoProduto "123" passes and one with "456" fails with a message naming
                // "123".
                ESTQ? comparaEndereco = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.Prateleira == endereco && e.Deposito == deposito && e.CProd != codigoProduto); 
                if (comparaEndereco != null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = $"Este endereço já está associado ao produto '{comparaEndereco.CProd}'."
                    };
                }
                // Reached when the address exists and either holds no stock or holds only the
                // given product.
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception e)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Erro ao buscar o endereço: " + e.Message
                };
            }
        }
    }
}
