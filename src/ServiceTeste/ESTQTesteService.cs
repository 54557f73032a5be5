/*
 * Reads and maintains rows of the ESTQ table through an injected Entity Framework Core context.
 * Every public method returns an ApiDataService wrapper instead of throwing: IsError and
 * MessageError report failures, and MessageError also carries the success text on writes.
 * Single-row lookups, create, update and delete all identify a row by the same four-part key of
 * EmpFil, Estab, Deposito and CProd. The list queries filter on one or two columns and treat an
 * empty result as an error. All methods share the one context, so entities one call loads stay in
 * that context's change tracker for its lifetime.
 */
using Domain.Entities;
using Domain.Shared;
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.ServiceTeste
{
    public class ESTQTesteService : IESTQTesteService
    {
        /// <summary>
        /// The one store every method reads and writes; entities loaded or added here stay attached
        /// to this instance until it is disposed.
        /// </summary>
        private readonly AppDbContextOmegaTeste _context;

        /// <summary>
        /// Only stores the given context; no query runs until a method is called.
        /// </summary>
        public ESTQTesteService(AppDbContextOmegaTeste context)
        {
            _context = context;
        }

        /// <summary>
        /// Verifica se um endereço (posição) para um produto específico é de endereçamento fixo ou dinâmico.
        /// Se a prateleira estiver preenchida, é fixo; caso contrário, é dinâmico.
        /// </summary>
        /// <param name="empFil">Chave primária - Empresa/Filial</param>
        /// <param name="estab">Chave primária - Estabelecimento</param>
        /// <param name="deposito">Chave primária - Depósito</param>
        /// <param name="cProd">Chave primária - Código Produto</param>
        public async Task<ApiDataService<string>> ValidarSeEnderecoFixoOuDinamicoAsync(int empFil, short estab, short deposito, string cProd)
        {
            // Any exception from the query becomes an error result, so callers must check IsError
            // rather than catch.
            try
            {
                // AsNoTracking keeps the row out of the change tracker because it is only read,
                // unlike the lookup in GetByIdAsync.
                var estq = await _context.ESTQ
                    .AsNoTracking()
                    .FirstOrDefaultAsync(e => e.EmpFil == empFil && e.Estab == estab && e.Deposito == deposito && e.CProd == cProd);

                // No row for the four-part key gives an error result with Data left null.
                if (estq is null)
                {
                    return new ApiDataService<string>
                    {
                        IsError = true,
                        MessageError = "Registro ESTQ não encontrado."
                    };
                }

                // Se há prateleira definida = fixo; caso contrário = dinâmico
                string tipoEndereco = !string.IsNullOrWhiteSpace(estq.Prateleira) ? "FIXO" : "DINÂMICO";

                // On success IsError stays at its default and MessageError holds the fixed or
                // dynamic text. Data is the raw shelf value: a shelf of "  " is whitespace, so it
                // is reported as dynamic, yet Data is still "  " because only null becomes the
                // empty string.
                return new ApiDataService<string>
                {
                    Data = estq.Prateleira ?? string.Empty,
                    MessageError = $"Posição é {(tipoEndereco == "FIXO" ? "fixa (prateleira definida)" : "dinâmica (sem prateleira definida)")}."
                };
            }
            catch (Exception ex)
            {
                // Only ex.Message is passed on, so the text of any inner exception is not part of
                // the result.
                return new ApiDataService<string>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar registro ESTQ: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// This lookup does not call AsNoTracking, so the returned entity follows the context's
        /// configured tracking behaviour.
        /// </summary>
        public async Task<ApiDataService<ESTQ>> GetByIdAsync(int empFil, short estab, short deposito, string cProd)
        {
            try
            {
                var entity = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == empFil && e.Estab == estab && e.Deposito == deposito && e.CProd == cProd);

                // A missing row is reported as an error, not as a success with null Data.
                if (entity is null)
                {
                    return new ApiDataService<ESTQ>
                    {
                        IsError = true,
                        MessageError = "Registro ESTQ não encontrado."
                    };
                }

                return new ApiDataService<ESTQ>
                {
                    Data = entity
                };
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

        /// <summary>
        /// Loads the whole table into memory at once, with no paging or ordering.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetAllAsync()
        {
            try
            {
                var entities = await _context.ESTQ.ToListAsync();

                // ToListAsync returns a list, not null, so in practice this branch catches an
                // empty table. That case is reported as an error rather than as an empty success.
                if (entities is null || !entities.Any())
                {
                    return new ApiDataService<IEnumerable<ESTQ>>
                    {
                        IsError = true,
                        MessageError = "Nenhum registro ESTQ encontrado."
                    };
                }

                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    Data = entities
                };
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

        /// <summary>
        /// The caller's object is inserted as given; only its four key fields are checked here.
        /// </summary>
        public async Task<ApiDataService<ESTQ>> CreateAsync(ESTQ estq)
        {
            try
            {
                // A row with the same four-part key makes the method return an error before the
                // entity is added, so the context is left unchanged in that case.
                var exists = await _context.ESTQ
                    .AnyAsync(e => e.EmpFil == estq.EmpFil && e.Estab == estq.Estab && e.Deposito == estq.Deposito && e.CProd == estq.CProd);

                if (exists)
                {
                    return new ApiDataService<ESTQ>
                    {
                        IsError = true,
                        MessageError = "Já existe um registro ESTQ com essas chaves."
                    };
                }

                // Add marks the caller's instance as Added. SaveChangesAsync then inserts it and
                // writes any database-generated values back into that same instance, which is the
                // one returned.
                _context.ESTQ.Add(estq);
                await _context.SaveChangesAsync();

                return new ApiDataService<ESTQ>
                {
                    Data = estq,
                    MessageError = "Registro ESTQ criado com sucesso."
                };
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

        /// <summary>
        /// Works only on a row that already exists; a missing key is never inserted.
        /// </summary>
        public async Task<ApiDataService<ESTQ>> UpdateAsync(ESTQ estq)
        {
            try
            {
                // Loads the stored row by the key fields of the incoming object, which is itself
                // never attached to the context.
                var existing = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == estq.EmpFil && e.Estab == estq.Estab && e.Deposito == estq.Deposito && e.CProd == estq.CProd);

                if (existing is null)
                {
                    return new ApiDataService<ESTQ>
                    {
                        IsError = true,
                        MessageError = "Registro ESTQ não encontrado para atualização."
                    };
                }

                // Atualiza os campos
                _context.Entry(existing).CurrentValues.SetValues(estq);
                // SetValues above copied every matching property from the incoming object onto the
                // tracked row. Only properties whose values differ are marked modified, so this
                // save writes just those columns. The key fields already match because the lookup
                // used them.
                await _context.SaveChangesAsync();

                // The tracked row is returned, not the caller's object, so it reflects what was
                // saved.
                return new ApiDataService<ESTQ>
                {
                    Data = existing,
                    MessageError = "Registro ESTQ atualizado com sucesso."
                };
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

        /// <summary>
        /// The row must be loaded first because Remove needs a tracked instance.
        /// </summary>
        public async Task<ApiDataService<bool>> DeleteAsync(int empFil, short estab, short deposito, string cProd)
        {
            try
            {
                var entity = await _context.ESTQ
                    .FirstOrDefaultAsync(e => e.EmpFil == empFil && e.Estab == estab && e.Deposito == deposito && e.CProd == cProd);

                if (entity is null)
                {
                    // Data keeps its default of false here and in the catch branch, so true
                    // appears only after a successful delete.
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Registro ESTQ não encontrado para exclusão."
                    };
                }

                // Remove marks the row Deleted, and the save that follows issues the delete.
                _context.ESTQ.Remove(entity);
                await _context.SaveChangesAsync();

                return new ApiDataService<bool>
                {
                    Data = true,
                    MessageError = "Registro ESTQ excluído com sucesso."
                };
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

        /// <summary>
        /// An exact match on the product code across every EmpFil, Estab and Deposito, so one
        /// product can return several rows.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByProdutoAsync(string cProd)
        {
            try
            {
                var entities = await _context
                    .ESTQ
                    .Where(e => e.CProd == cProd)
                    .ToListAsync();

                if (entities is null || !entities.Any())
                {
                    return new ApiDataService<IEnumerable<ESTQ>>
                    {
                        IsError = true,
                        MessageError = "Nenhum registro ESTQ encontrado para este produto."
                    };
                }

                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    Data = entities
                };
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

        /// <summary>
        /// Filters only on Grupo, across all four key columns.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByGrupoAsync(int grupo)
        {
            try
            {
                var entities = await _context
                    .ESTQ
                    .Where(e => e.Grupo == grupo)
                    .ToListAsync();

                if (entities is null || !entities.Any())
                {
                    return new ApiDataService<IEnumerable<ESTQ>>
                    {
                        IsError = true,
                        MessageError = "Nenhum registro ESTQ encontrado para este grupo."
                    };
                }

                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    Data = entities
                };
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

        /// <summary>
        /// Matches the establishment and depot pair across every EmpFil and product.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByEstabelecimentoAsync(short estab, short deposito)
        {
            try
            {
                var entities = await _context
                    .ESTQ
                    .Where(e => e.Estab == estab && e.Deposito == deposito)
                    .ToListAsync();

                if (entities is null || !entities.Any())
                {
                    return new ApiDataService<IEnumerable<ESTQ>>
                    {
                        IsError = true,
                        MessageError = "Nenhum registro ESTQ encontrado para este estabelecimento/depósito."
                    };
                }

                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    Data = entities
                };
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

        /// <summary>
        /// An exact, case-sensitivity-as-the-database-collates match on TipoProd; a null argument
        /// matches only as the provider translates null comparison.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<ESTQ>>> GetByTipoProdutoAsync(string tipoProd)
        {
            try
            {
                var entities = await _context
                    .ESTQ
                    .Where(e => e.TipoProd == tipoProd)
                    .ToListAsync();

                if (entities is null || !entities.Any())
                {
                    return new ApiDataService<IEnumerable<ESTQ>>
                    {
                        IsError = true,
                        MessageError = "Nenhum registro ESTQ encontrado para este tipo de produto."
                    };
                }

                return new ApiDataService<IEnumerable<ESTQ>>
                {
                    Data = entities
                };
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

        /// <summary>
        /// Integer division drops the last four digits of the group to get a prefix. For example,
        /// 1035000 / 10000 = 103, which maps to "01 - USINAGEM". Any group below 10000 gives prefix
        /// 0.
        /// </summary>
        private static string GetDivComercial(int grupo)
        {
            var prefixo = grupo / 10000;

            // The 1xx and 2xx prefixes share labels in pairs, and 401 and 402 both map to
            // residues. Every other prefix, including 0 and negatives, falls to "05 - OUTROS". The
            // label numbers do not follow prefix order: 102 maps to "03" and 101 to "02".
            return prefixo switch
            {
                103 or 203 => "01 - USINAGEM",
                102 or 202 => "03 - BELNOREL",
                101 or 201 => "02 - PELROTIA",
                401 or 402 => "04 - RESIDUOS",
                _ => "05 - OUTROS"
            };
        }
    }
}
