/*
 * Provides lookup, create, update and delete operations over the ESTQ set of an Entity Framework
 * Core context, where rows are identified by the four-part key EmpFil, Estab, Deposito and CProd
 * or filtered by a single column. Every public method wraps its database work in a try block and
 * reports the outcome through ApiDataService. Found data goes in Data, while not-found cases and
 * caught exceptions set IsError and put a Portuguese message in MessageError. MessageError also
 * carries success text on writes and on the shelf lookups, so callers must check IsError rather
 * than whether the message is empty.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Entities;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;


namespace PRINOVEL.Services
{
    public class ESTQService : IESTQService
    {
        /// <summary>
        /// Single context shared by every method. The service neither creates nor disposes it, so
        /// its lifetime is controlled by whoever constructs the service.
        /// </summary>
        private readonly AppDbContextOmega _context;

        public ESTQService(AppDbContextOmega context)
        {
            _context = context;
        }

        public async Task<ApiDataService<ESTQ>> GetByIdAsync(int empFil, short estab, short deposito, string cProd)
        {
            try
            {
                // Matches all four key columns. The query is tracked, so the returned entity stays
                // attached to the context, and a later SaveChanges on the same context would
                // persist edits made to it.
                var estq = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == empFil 
                                           && e.Estab == estab 
                                           && e.Deposito == deposito 
                                           && e.CProd == cProd);

                // A missing row is reported as an error with Data left at its default, not as an
                // empty success.
                return estq == null
                    ? new ApiDataService<ESTQ> { IsError = true, MessageError = "Registro ESTQ não encontrado." }
                    : new ApiDataService<ESTQ> { Data = estq };
            }
            catch (Exception ex)
            {
                return new ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar registro ESTQ: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<string>> ValidarSeEnderecoFixoOuDinamicoAsync(
                int empFil, short estab, short deposito, string cProd)
        {
            try
            {
                // AsNoTracking because the entity is only read to inspect Prateleira, so it is not
                // attached to the shared context.
                var estq = await _context.ESTQ
                    .AsNoTracking()
                    .FirstOrDefaultAsync(e =>
                        e.EmpFil == empFil &&
                        e.Estab == estab &&
                        e.Deposito == deposito &&
                        e.CProd == cProd);

                if (estq == null)
                {
                    return new ApiDataService<string>
                    {
                        IsError = true,
                        MessageError = "Registro ESTQ não encontrado."
                    };
                }

                // A null Prateleira becomes an empty string, so Data is never null on the success
                // path.
                string resultado = estq.Prateleira ?? string.Empty;

                // IsError stays unset here and MessageError holds the classification text. The
                // test ignores whitespace but Data is returned untrimmed: a Prateleira of three
                // spaces yields those three spaces with the dynamic message, whereas "A-01" yields
                // "A-01" with the fixed message.
                return new ApiDataService<string>
                {
                    Data = resultado,
                    MessageError = !string.IsNullOrWhiteSpace(resultado)
                        ? "Posição é fixa (prateleira definida)."
                        : "Posição é dinâmica (sem prateleira definida)."
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<string>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar registro ESTQ: {ex.Message}"
                };
            }
        }


        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetAllAsync()
        {
            try
            {
                // Loads the entire table into memory with tracking; there is no paging or
                // filtering.
                var estqs = await _context.ESTQ.ToListAsync();

                // An empty table is reported with IsError set, the same flag used for exceptions,
                // so only the message text tells the two apart.
                return estqs == null || !estqs.Any()
                    ? new ApiDataService<IEnumerable<ESTQ>> { IsError = true, MessageError = "Nenhum registro ESTQ encontrado." }
                    : new ApiDataService<IEnumerable<ESTQ>> { Data = estqs };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar todos os registros ESTQ: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<ESTQ>> CreateAsync(ESTQ estq)
        {
            try
            {
                // Checks the four key columns before inserting, so a duplicate is answered with an
                // error message and nothing is added to the context on that path.
                var exists = await _context.ESTQ.AnyAsync(e => 
                    e.EmpFil == estq.EmpFil && 
                    e.Estab == estq.Estab && 
                    e.Deposito == estq.Deposito && 
                    e.CProd == estq.CProd);

                if (exists)
                    return new ApiDataService<ESTQ> { IsError = true, MessageError = "Já existe um registro ESTQ com essas chaves." };

                _context.ESTQ.Add(estq);
                // Exceptions thrown by the save, such as a DbUpdateException, reach the catch
                // below and are returned as an error result.
                await _context.SaveChangesAsync();

                return new ApiDataService<ESTQ> { Data = estq, MessageError = "Registro ESTQ criado com sucesso." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro ao criar registro ESTQ: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<ESTQ>> UpdateAsync(ESTQ estq)
        {
            try
            {
                // Loaded with tracking so that SetValues below can mark the changed properties on
                // this instance.
                var existing = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == estq.EmpFil 
                                           && e.Estab == estq.Estab 
                                           && e.Deposito == estq.Deposito 
                                           && e.CProd == estq.CProd);

                if (existing == null)
                    return new ApiDataService<ESTQ> { IsError = true, MessageError = "Registro ESTQ não encontrado para atualização." };

                // Copies every mapped property value from the incoming object onto the tracked
                // entity. EF Core flags only the properties whose values differ as modified, so
                // SaveChanges writes just those columns. The key values already match because the
                // row was found by them.
                _context.Entry(existing).CurrentValues.SetValues(estq);
                await _context.SaveChangesAsync();

                // Returns the tracked entity, not the argument, so Data reflects the stored values
                // after the copy.
                return new ApiDataService<ESTQ> { Data = existing, MessageError = "Registro ESTQ atualizado com sucesso." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<ESTQ>
                {
                    IsError = true,
                    MessageError = $"Erro ao atualizar registro ESTQ: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<bool>> DeleteAsync(int empFil, short estab, short deposito, string cProd)
        {
            try
            {
                // The row must be loaded before it can be removed; a missing key ends with an
                // error and no database write.
                var estq = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == empFil 
                                           && e.Estab == estab 
                                           && e.Deposito == deposito 
                                           && e.CProd == cProd);

                if (estq == null)
                    return new ApiDataService<bool> { IsError = true, MessageError = "Registro ESTQ não encontrado para exclusão." };

                _context.ESTQ.Remove(estq);
                await _context.SaveChangesAsync();

                // Data is true only on this path; error results leave it at false.
                return new ApiDataService<bool> { Data = true, MessageError = "Registro ESTQ excluído com sucesso." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro ao excluir registro ESTQ: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByProdutoAsync(string cProd)
        {
            try
            {
                // Exact match on CProd with no trimming, unlike GetEnderecoFixoByCProdAsync, which
                // trims the stored code before comparing.
                var estqs = await _context.ESTQ
                    .Where(e => e.CProd == cProd)
                    .ToListAsync();

                return estqs == null || !estqs.Any()
                    ? new ApiDataService<IEnumerable<ESTQ>> { IsError = true, MessageError = "Nenhum registro ESTQ encontrado para este produto." }
                    : new ApiDataService<IEnumerable<ESTQ>> { Data = estqs };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar ESTQ por produto: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByGrupoAsync(int grupo)
        {
            try
            {
                var estqs = await _context.ESTQ
                    .Where(e => e.Grupo == grupo)
                    .ToListAsync();

                return estqs == null || !estqs.Any()
                    ? new ApiDataService<IEnumerable<ESTQ>> { IsError = true, MessageError = "Nenhum registro ESTQ encontrado para este grupo." }
                    : new ApiDataService<IEnumerable<ESTQ>> { Data = estqs };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar ESTQ por grupo: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByEstabelecimentoAsync(short estab, short deposito)
        {
            try
            {
                // Filters on Estab and Deposito only, so rows from every EmpFil sharing those two
                // values are returned together.
                var estqs = await _context.ESTQ
                    .Where(e => e.Estab == estab && e.Deposito == deposito)
                    .ToListAsync();

                return estqs == null || !estqs.Any()
                    ? new ApiDataService<IEnumerable<ESTQ>> { IsError = true, MessageError = "Nenhum registro ESTQ encontrado para este estabelecimento/depósito." }
                    : new ApiDataService<IEnumerable<ESTQ>> { Data = estqs };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar ESTQ por estabelecimento/depósito: {ex.Message}"
                };
            }
        }

        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByTipoProdutoAsync(string tipoProd)
        {
            try
            {
                var estqs = await _context.ESTQ
                    .Where(e => e.TipoProd == tipoProd)
                    .ToListAsync();

                return estqs == null || !estqs.Any()
                    ? new ApiDataService<IEnumerable<ESTQ>> { IsError = true, MessageError = "Nenhum registro ESTQ encontrado para este tipo de produto." }
                    : new ApiDataService<IEnumerable<ESTQ>> { Data = estqs };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar ESTQ por tipo de produto: {ex.Message}"
                };
            }
        }

        private static string GetDivComercial(int grupo)
        {
            var primeirosDigitos = grupo / 10000;

            return primeirosDigitos switch
            {
                103 or 203 => "01 - USINAGEM",
                102 or 202 => "03 - BELNOREL",
                101 or 201 => "02 - PELROTIA",
                401 or 402 => "04 - RESIDUOS",
                _ => "05 - OUTROS"
            };
        }
        /// <summary>
        /// All four parameters are optional in the signature, but empfil, deposito and cprod are
        /// required at run time. Each missing one throws an Exception whose message is returned
        /// through the general catch. For example, a null cprod produces "Ocorreu um erro ao buscar
        /// o endereço fixo: O código do produto (C_PROD) é obrigatório".
        /// </summary>
        public async Task<ApiDataService<string>> GetEnderecoFixoByCProdAsync(
    string? empfil = null,
    int? estab = null,
    short? deposito = null,
    string? cprod = null)
        {
            // Inside the try, empfil is parsed with int.Parse. Input such as "abc" raises a
            // FormatException, handled by the dedicated catch with a generic format message. A
            // numeric value beyond the int range raises an OverflowException, which falls to the
            // general catch instead.
            try
            {
                // Validação explícita com mensagens personalizadas
                var iEmpfil = int.Parse(empfil ?? throw new Exception("O código da empresa/filial (EmpFil) é obrigatório"));

                var iDeposito = deposito ?? throw new Exception("O código do depósito é obrigatório");

                var iCProd = cprod ?? throw new Exception("O código do produto (C_PROD) é obrigatório");

                // Only rows with a non-blank Prateleira qualify, so a matching row with an empty
                // shelf gives the not-found error here, while ValidarSeEnderecoFixoOuDinamicoAsync
                // returns such a row as dynamic. The stored CProd is trimmed before comparison but
                // cprod is compared as given, so "P100" matches a stored "P100  " while " P100"
                // does not.
                var resultado = await _context.ESTQ
                    .AsNoTracking()
                    .Where(x => x.EmpFil == iEmpfil &&
                                x.Estab == estab &&
                                x.Deposito == iDeposito &&
                                x.CProd.Trim() == iCProd &&
                                !string.IsNullOrWhiteSpace(x.Prateleira))
                    .Select(e => e.Prateleira)
                    .FirstOrDefaultAsync();

                if (string.IsNullOrEmpty(resultado))
                {
                    return new ApiDataService<string>
                    {
                        IsError = true,
                        MessageError = "Nenhum endereço fixo encontrado para o produto nos parâmetros informados."
                    };
                }

                return new ApiDataService<string>
                {
                    Data = resultado,
                    MessageError = "Endereço fixo encontrado com sucesso.",
                    IsError = false
                };
            }
            catch (FormatException)
            {
                return new ApiDataService<string>
                {
                    IsError = true,
                    MessageError = "Formato inválido para algum dos parâmetros informados."
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<string>
                {
                    IsError = true,
                    MessageError = $"Ocorreu um erro ao buscar o endereço fixo: {ex.Message}"
                };
            }
        }



    }
}
