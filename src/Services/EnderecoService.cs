/*
 * Looks up warehouse addresses (TB_ENDER rows) by deposit, street or address code, and checks that
 * they exist, through an injected EF Core context. Every public method wraps its query in
 * try/catch and reports the outcome through ApiDataService: Data on success, or IsError with
 * MessageError when nothing matches or any exception is thrown, so callers inspect IsError instead
 * of catching. Only the two Get methods filter on FL_ATIVO == 'S'. The other methods match rows
 * whether or not they are active. PostBuscarEnderecoAsync chains a TB_ENDER existence check with a
 * conflict check in ESTQ, and no method saves changes.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Services
{
    public class EnderecoService : IEnderecoService
    {
        /// <summary>
        /// Every method queries through this single context, and EF translates the lambdas into
        /// SQL, so the filters run in the database.
        /// </summary>
        private readonly AppDbContextOmega _context;

        public EnderecoService(AppDbContextOmega context)
        {
            _context = context;
        }

        /// <summary>
        /// Returns the active addresses of a deposit, narrowed to one street when local has text.
        /// Example: deposito 3, local "A" gives active rows with DEPOSITO 3 and RUA "A". A null or
        /// "" local skips the street filter and returns every active address of the deposit.
        /// </summary>
        public async Task<ApiDataService<List<Endereco>>> GetEnderecoByDepositoEndLocalAsync(int deposito,string local)
        {
            try
            {
                var query = _context.TB_ENDER
                    .Where(ed => ed.DEPOSITO == deposito && ed.FL_ATIVO == 'S' );

                if (!string.IsNullOrEmpty(local))
                    query = query.Where(ed => ed.RUA != null && ed.RUA.Equals(local) && ed.FL_ATIVO == 'S');

                // Projecting inside the query means only these four columns are read, and no
                // entities are tracked.
                var resultado = await query
                    .Select(ed => new Endereco
                    {
                        Deposito = ed.DEPOSITO,
                        Enderec = ed.ENDERECO,
                        Rua = ed.RUA,
                        Setor = ed.SETOR
                    })
                    .ToListAsync();

                // An empty result is reported as an error rather than as an empty successful list.
                if (!resultado.Any()) return new ApiDataService<List<Endereco>>
                {
                    IsError = true,
                    MessageError = "Não foi possível identificar endereço ou local solicitado"
                };

                return new ApiDataService<List<Endereco>> { Data = resultado };

            }
            catch (Exception ex)
            {
                // The exception is not rethrown. Its message is appended to the fixed text.
                return new ApiDataService<List<Endereco>>
                {
                    IsError = true,
                    MessageError = $"Ocorreu um erro ao tentar iniciar a contagem: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Returns one active address matching both the deposit and the address code. If several
        /// rows match, FirstOrDefaultAsync returns the first one.
        /// </summary>
        public async Task<ApiDataService<Endereco>> GetByEnderecoDepositoAsync(int deposito, string endereco)
        {
            try
            {
                // AsNoTracking because the row is only read and copied into a new Endereco.
                var result = await _context.TB_ENDER.AsNoTracking()
                                                    .FirstOrDefaultAsync(ed => ed.DEPOSITO.Equals(deposito) && ed.ENDERECO.Equals(endereco) && ed.FL_ATIVO.Equals('S'));

                if(result == null)
                    return new ApiDataService<Endereco>
                    {
                        IsError = true,
                        MessageError = "Endereço não encontrado no depósito informado."
                    };

                // Deposito comes from the argument, which the filter has already made equal to the
                // row's value.
                return new ApiDataService<Endereco>
                {
                    Data = new Endereco
                    {
                        Deposito = deposito,
                        Enderec = result.ENDERECO,
                        Rua = result.RUA,
                        Setor = result.SETOR
                    }
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<Endereco>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Only reads data. It lists every address in the given deposit and street, active or not,
        /// and uses only the Deposito and Rua of the input.
        /// </summary>
        public async Task<ApiDataService<List<Endereco>>> PostEnderecoAsync(Endereco endereco)
        {
            try
            {
                var result = await _context.TB_ENDER
                                            .Where(ed => ed.DEPOSITO == endereco.Deposito &&
                                                         ed.RUA.Equals(endereco.Rua))
                                            .Select(ed => new Endereco
                                             {
                                                 Deposito=ed.DEPOSITO,
                                                 Enderec=ed.ENDERECO,
                                                 Rua=ed.RUA,
                                                 Setor=ed.SETOR
                                             })
                                            .ToListAsync();

                if (!result.Any())
                    return new ApiDataService<List<Endereco>>
                    {
                        IsError = true,
                        MessageError = "Não foi possível identificar endereço ou local solicitado"
                    };

                return new ApiDataService<List<Endereco>> { Data = result };

            }
            catch (Exception ex)
            {
                return new ApiDataService<List<Endereco>>
                {
                    IsError = true,
                    MessageError = $"Ocorreu um erro ao tentar iniciar a contagem: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Checks whether a row exists for the deposit and address code, ignoring FL_ATIVO. Data is
        /// true on a match. Otherwise IsError is set and Data keeps the default false.
        /// </summary>
        public async Task<ApiDataService<bool>> PostValidateEnderecoAsync(Endereco endereco)
        {
            try
            {
                var result = await _context.TB_ENDER
                                           .FirstOrDefaultAsync(ed => ed.DEPOSITO.Equals(endereco.Deposito) &&
                                                                      ed.ENDERECO.Equals(endereco.Enderec));

                if (result == null) return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Endereço informado não localizado"
                };
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// The same existence check, but Rua must match as well. AnyAsync asks only whether a row
        /// exists and loads none.
        /// </summary>
        public async Task<ApiDataService<bool>> PostValidarEnderecoPorDepositoRuaAsync(Endereco endereco)
        {
            try
            {
                var result = await _context.TB_ENDER
                                       .AnyAsync(ed => ed.DEPOSITO == endereco.Deposito &&
                                                    ed.RUA.Equals(endereco.Rua) && ed.ENDERECO == endereco.Enderec);

                if (!result) return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Endereço informado não localizado"
                };
                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// The same test as PostValidateEnderecoAsync, but it takes plain parameters and uses its
        /// own error text.
        /// </summary>
        public async Task<ApiDataService<bool>> PostValidarEnderecoAsync(int deposito, string endereco)
        {
            try
            {
                var result = await _context.TB_ENDER
                    .AnyAsync(e => e.ENDERECO == endereco && e.DEPOSITO == deposito);

                if (!result)
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Endereço informado não localizado no depósito."
                    };

                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Erro ao validar o endereço: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Succeeds only when the address exists in the deposit and no ESTQ row in that deposit
        /// holds a different product at that address. Example: if ESTQ has product "P1" at "A01" in
        /// deposit 2, a call with codigoProduto "P1" returns true, while "P2" gets an error naming
        /// P1.
        /// </summary>
        public async Task<ApiDataService<bool>> PostBuscarEnderecoAsync(int deposito, string endereco, string codigoProduto)
        {
            try
            {
                var result = await _context.TB_ENDER
                    .AnyAsync(e => e.ENDERECO == endereco && e.DEPOSITO == deposito);

                // Returns before the stock check, so an unknown address never reaches the ESTQ
                // query.
                if (!result)
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Endereço informado não localizado no depósito."
                    };

                // Prateleira is compared with the address code. Rows for the same product are
                // excluded, so re-linking a product to its own shelf passes.
                var produtoCadastrado = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.Prateleira == endereco && e.Deposito == deposito && e.CProd != codigoProduto);

                if (produtoCadastrado != null)
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = $"Este endereço já está associado ao produto '{produtoCadastrado.CProd}'."
                    };

                return new ApiDataService<bool> { Data = true };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Erro ao buscar o endereço: " + ex.Message
                };
            }
        }
    }
}
