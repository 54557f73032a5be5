/*
 * Serves label records (TB_ETIQUETA) through an EF Core context: inventory scan checks, lookups by
 * id, lot, product or age, create/update/delete, activation toggling, addressing to a warehouse
 * location and write-off. Every public method returns an ApiDataService wrapper. In it, IsError
 * marks failure and MessageError holds either the error or, on some successes, an informational
 * text. Exceptions thrown inside each method's try block become error results instead of
 * propagating. GetByIdAsync resolves the label's deposit and hands over to
 * GetEtiquetaByDepIdAsync, which combines balances from the VwEtiquetaLote view with the sibling
 * labels of the same lot. GravarEnderecamentoAsync and BaixarEtiquetaAsync wrap their checks and
 * update in an explicit database transaction, and addressing also consults the injected address
 * and stock services before writing.
 */
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;
using System.Data;
using System.Linq;

namespace PRINOVEL.ServiceTeste
{
    public class EtiquetaTesteService : IEtiquetaTesteService
    {

        /// <summary>
        /// Shared by every method. Queries without AsNoTracking return tracked entities, so the
        /// changes made in CreateAsync, UpdateAsync, DeleteAsync, ToggleAtivaAsync and the two
        /// transactional methods are persisted by this context's SaveChangesAsync.
        /// </summary>
        private readonly AppDbContextOmegaTeste _context;
        /// <summary>
        /// Used only by GravarEnderecamentoAsync, to learn whether the product has a fixed address
        /// in the deposit.
        /// </summary>
        private readonly IESTQTesteService _estqService;
        private readonly IEPLTTesteService _epltServico;
        /// <summary>
        /// Used only by GravarEnderecamentoAsync, to confirm that the target address exists in the
        /// deposit.
        /// </summary>
        private readonly IEnderecoTesteService _enderecoService;

        /// <summary>
        /// Stores the injected dependencies as given; nothing is checked here.
        /// </summary>
        public EtiquetaTesteService(AppDbContextOmegaTeste context, IESTQTesteService estqService, IEPLTTesteService epltServico, IEnderecoTesteService enderecoService)
        {
            _context = context;
            _estqService = estqService;
            _epltServico = epltServico;
            _enderecoService = enderecoService;
        }

        /// <summary>
        /// Validates a scanned label for an inventory count. The label must exist in TB_ETIQUETA
        /// and must not already have a TB_INV row for the same reference, count and deposit; only
        /// then are its document, lot, product and quantity returned.
        /// </summary>
        public async Task<ApiDataService<InventarioEtiqueta>> PostEtiquetaAsync(InventarioEtiquetaDto data)
        {
            try
            {
                // Tracked lookup by id; the row is only read here and nothing is saved.
                var result = await _context.TB_ETIQUETA
                                           .FirstOrDefaultAsync(et => et.ID_ETIQUETA == data.Etiqueta);

                if (result == null)
                {
                    return new ApiDataService<InventarioEtiqueta>
                    {
                        IsError = true,
                        MessageError = "Etiqueta não foi localizada no sistema. Por favor, informe novamente"
                    };
                }

                // Duplicate check: a row with matching ID, REFERENCIA, CONTAGEM and DEPOSITO means
                // this count already used the label. The same label in another count or another
                // deposit passes.
                bool etiquetaJaLida = await _context.TB_INV
                    .AnyAsync(IV => IV.ID == data.Etiqueta
                                   && IV.REFERENCIA == data.Referencia  // Mesma referência de inventário
                                   && IV.CONTAGEM == data.Contagem      // Mesma contagem
                                   && IV.DEPOSITO == data.Deposito);

                if (etiquetaJaLida == true)
                {
                    return new ApiDataService<InventarioEtiqueta>
                    {
                        IsError = true,
                        MessageError = "A etiqueta informada já foi lida e efetivada neste depósito e contagem"
                    };
                }
                // Convert.ToInt32 throws OverflowException for ids above int.MaxValue, which the
                // catch turns into an error result. LoteObrigatorio is false when LOTE_OBR is
                // null, empty or exactly "N". Any other value, including lowercase "n", gives true
                // because Equals is case-sensitive.
                return new ApiDataService<InventarioEtiqueta>
                {
                    Data = new InventarioEtiqueta
                    {
                        NumDocto = result.N_DOCTO,
                        NumLote = result.N_LOTE,
                        Etiqueta = Convert.ToInt32(result.ID_ETIQUETA),
                        Produto = result.C_PROD,
                        Quantidade = result.QUANTIDADE,
                        LoteObrigatorio = (string.IsNullOrEmpty(result.LOTE_OBR) || result.LOTE_OBR.Equals("N") ? 0 : 1) > 0,
                    }
                };
            }
            catch (Exception ex)
            {
                // Database and conversion errors come back with only the exception message.
                return new ApiDataService<InventarioEtiqueta>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Builds the addressing view for one label in one deposit. The label's row in
        /// VwEtiquetaLote supplies balances, location, lot and product. All active TB_ETIQUETA rows
        /// of that lot and product in the same deposit are then listed beside it.
        /// </summary>
        public async Task<ApiDataService<EnderecamentoEtiqueta>> GetEtiquetaByDepIdAsync(long id, int depos)
        {
            try
            {
                // When several view rows match, FirstOrDefault keeps only the first.
                var etiqueta = await _context.VwEtiquetaLote
                    .AsNoTracking()
                    .Where(e => e.IdEtiqueta == id && e.Deposito == depos)
                    .Select(e => new
                    {
                        e.EmpFil,
                        e.SaldoLote,
                        e.QtdEnder,
                        e.Qtde,
                        e.CProd,
                        e.Endereco,
                        e.NLote,
                    })
                    .FirstOrDefaultAsync();

                // No view row for this id and deposit ends the call before the sibling query runs.
                if (etiqueta is null)
                {
                    return new ApiDataService<EnderecamentoEtiqueta>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada com o número {id} para o depósito {depos}."
                    };
                }

                // Sibling labels must share N_LOTE, DEPOSITO and C_PROD with the view row and have
                // ATIVA == 1. Because every row shares the filtered product code, OrderBy(Codigo)
                // leaves their relative order to the database.
                List<Etiqueta> result = await _context.TB_ETIQUETA
                           .AsNoTracking()
                           .Where(e => e.N_LOTE == etiqueta.NLote
                                    && e.DEPOSITO == depos
                                    && e.ATIVA == 1
                                    && e.C_PROD == etiqueta.CProd)
                           .Select(e => new Etiqueta()
                           {
                               NumeroEtiqueta = e.ID_ETIQUETA,
                               Codigo = e.C_PROD,
                               Lote = e.N_LOTE,
                               Docto = e.N_DOCTO,
                               Quantidade = e.QUANTIDADE,
                               Endereco = e.ENDERECO,
                               Romaneio = e.ROMANEIO_EMB,
                               Ativa = e.ATIVA ?? 0,
                               EmpFil = e.EMP_FIL.ToString()

                           })
                           .OrderBy(e => e.Codigo)
                           .ToListAsync();

                // Keeps the remainder of EmpFil by 10000: for EmpFil 10003 this gives 3. For
                // non-negative values the remainder stays below 10000, so it fits a short.
                short estab = (short)(etiqueta.EmpFil % 10000);

                // SaldoAEnderecar is SaldoLote minus QtdEnder, floored to zero when under 1. For
                // example, 12 - 5 gives 7, while 10.5 - 10 gives 0.5 and becomes 0. If either
                // balance is null the difference is null, the < test is false and the ?? turns it
                // into 0. The other nullable balances also default to 0.
                var enderecamento = new EnderecamentoEtiqueta()
                {
                    Etiquetas = result,
                    Estab = estab,
                    EmpFil = etiqueta.EmpFil.ToString(),
                    Deposito = depos,
                    Endereco = etiqueta.Endereco,
                    Etiqueta = id,
                    LoteOF = etiqueta.NLote,
                    QtdAEnderecar = etiqueta.Qtde ?? 0.0m,
                    Codigo = etiqueta.CProd,
                    SaldoDispLote = etiqueta.SaldoLote ?? 0.0m,  // Saldo Disp. Lote
                    SaldoEnderecado = etiqueta.QtdEnder ?? 0.0m,  // Saldo Endereçado
                    SaldoAEnderecar = (etiqueta.SaldoLote - etiqueta.QtdEnder) < 1.0m
                        ? 0m
                        : ((etiqueta.SaldoLote - etiqueta.QtdEnder) ?? 0.0m),
                };

                // On success MessageError carries an informational text with the sibling count, so
                // callers must read IsError, not the message, to detect failure.
                return new ApiDataService<EnderecamentoEtiqueta>
                {
                    Data = enderecamento,
                    IsError = false,
                    MessageError = $"Etiqueta {id} recuperada com sucesso. Encontradas {result.Count} etiquetas relacionadas para o produto {etiqueta.CProd}."
                };
            }
            catch (Exception ex)
            {
                // The error text repeats the id and deposit along with the exception message.
                return new ApiDataService<EnderecamentoEtiqueta>
                {
                    IsError = true,
                    MessageError = $"Ocorreu um erro ao processar sua solicitação para a etiqueta {id} no depósito {depos}. Detalhes: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Finds the label by id alone, then answers the addressing screen of its own deposit.
        /// </summary>
        public async Task<ApiDataService<EnderecamentoEtiqueta>> GetByIdAsync(long id)
        {
            try
            {
                // Only the deposit is taken from this row; the full response comes from
                // GetEtiquetaByDepIdAsync, which queries the view again by id and deposit.
                var etiqueta = await _context.TB_ETIQUETA.AsNoTracking().FirstOrDefaultAsync(e => e.ID_ETIQUETA == id);
                if (etiqueta == null)
                {
                    return new ApiDataService<EnderecamentoEtiqueta>
                    {
                        IsError = true,
                        MessageError = "Etiqueta não encontrada."
                    };
                }
                // If the view has no row for this label in its own deposit, the caller gets the
                // not-found error from that method even though the TB_ETIQUETA row exists.
                return await GetEtiquetaByDepIdAsync(id, etiqueta.DEPOSITO);
            }
            catch (Exception ex)
            {
                return new ApiDataService<EnderecamentoEtiqueta>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Loads the whole table into memory with tracking; an empty table is reported as an error
        /// rather than as an empty list.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAllAsync()
        {
            try
            {
                var etiquetas = await _context.TB_ETIQUETA.ToListAsync();

                // ToListAsync returns a list, so in practice only the empty case reaches this
                // branch.
                if (etiquetas == null || !etiquetas.Any())
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta encontrada."
                    };
                }

                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    Data = etiquetas
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Same shape as GetAllAsync but restricted to ATIVA == 1, so rows with ATIVA 0 or null are
        /// left out.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAtivasAsync()
        {
            try
            {
                var etiquetas = await _context.TB_ETIQUETA
                    .Where(e => e.ATIVA == 1)
                    .ToListAsync();

                if (etiquetas == null || !etiquetas.Any())
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta ativa encontrada."
                    };
                }

                // The count is reported through MessageError while IsError stays false.
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    Data = etiquetas,
                    MessageError = $"Total de etiquetas ativas encontradas: {etiquetas.Count}"
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Active labels of one lot regardless of deposit or product; no match gives an error
        /// result.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByLoteAsync(int lote)
        {
            try
            {
                var etiquetas = await _context.TB_ETIQUETA
                    .Where(e => e.N_LOTE == lote && e.ATIVA == 1)
                    .ToListAsync();

                if (etiquetas == null || !etiquetas.Any())
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta encontrada para este lote."
                    };
                }

                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    Data = etiquetas
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Active labels of one product code across all lots and deposits; no match gives an error
        /// result.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByProdutoAsync(string codigoProduto)
        {
            try
            {
                var etiquetas = await _context.TB_ETIQUETA
                    .Where(e => e.C_PROD == codigoProduto && e.ATIVA == 1)
                    .ToListAsync();

                if (etiquetas == null || !etiquetas.Any())
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta encontrada para este produto."
                    };
                }

                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    Data = etiquetas
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Inserts a new label after a single check, which is that N_DOCTO must be nonzero.
        /// </summary>
        public async Task<ApiDataService<TB_ETIQUETA>> CreateAsync(TB_ETIQUETA etiqueta)
        {
            try
            {
                if (etiqueta.N_DOCTO == 0)
                {
                    return new ApiDataService<TB_ETIQUETA>
                    {
                        IsError = true,
                        MessageError = "Número do documento é obrigatório."
                    };
                }

                // Creation time and active flag are forced here, overwriting whatever the caller
                // sent, so every label created through this method starts active.
                etiqueta.DATA_CRIACAO = DateTime.Now;
                etiqueta.ATIVA = 1;

                // Add followed by SaveChangesAsync issues the INSERT; a constraint failure lands
                // in the catch and returns only the exception message.
                _context.TB_ETIQUETA.Add(etiqueta);
                await _context.SaveChangesAsync();

                return new ApiDataService<TB_ETIQUETA>
                {
                    Data = etiqueta,
                    MessageError = "Etiqueta criada com sucesso."
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<TB_ETIQUETA>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Overwrites a stored label with the caller's values, matched by ID_ETIQUETA.
        /// </summary>
        public async Task<ApiDataService<TB_ETIQUETA>> UpdateAsync(TB_ETIQUETA etiqueta)
        {
            try
            {
                var existingEtiqueta = await _context.TB_ETIQUETA
                    .FirstOrDefaultAsync(e => e.ID_ETIQUETA == etiqueta.ID_ETIQUETA);

                if (existingEtiqueta == null)
                {
                    return new ApiDataService<TB_ETIQUETA>
                    {
                        IsError = true,
                        MessageError = "Etiqueta não encontrada."
                    };
                }

                // SetValues copies every scalar property of the incoming object onto the tracked
                // entity, marking the changed ones as modified. The next two lines unmark
                // DATA_CRIACAO and USUARIO so this UPDATE leaves the stored creation date and user
                // untouched. Without them a caller could reset those columns, including to default
                // values the object happens to carry.
                _context.Entry(existingEtiqueta).CurrentValues.SetValues(etiqueta);
                _context.Entry(existingEtiqueta).Property(e => e.DATA_CRIACAO).IsModified = false;
                _context.Entry(existingEtiqueta).Property(e => e.USUARIO).IsModified = false;

                await _context.SaveChangesAsync();

                return new ApiDataService<TB_ETIQUETA>
                {
                    Data = existingEtiqueta,
                    MessageError = "Etiqueta atualizada com sucesso."
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<TB_ETIQUETA>
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Hard delete guarded by the active flag: only labels whose ATIVA is not 1 (0 or null) can
        /// be removed. An active label must first be deactivated, for example by ToggleAtivaAsync
        /// or BaixarEtiquetaAsync.
        /// </summary>
        public async Task<ApiDataService<bool>> DeleteAsync(long id)
        {
            try
            {
                // FindAsync searches by primary key value, returning an instance the context
                // already tracks if there is one and otherwise querying the database.
                var etiqueta = await _context.TB_ETIQUETA
                    .FindAsync(id);

                if (etiqueta == null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Etiqueta não encontrada."
                    };
                }

                if (etiqueta.ATIVA == 1)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Não é possível deletar uma etiqueta ativa."
                    };
                }

                _context.TB_ETIQUETA.Remove(etiqueta);
                await _context.SaveChangesAsync();

                return new ApiDataService<bool>
                {
                    Data = true,
                    MessageError = "Etiqueta deletada com sucesso."
                };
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
        /// Flips the active flag and keeps BAIXA in step with it.
        /// </summary>
        public async Task<ApiDataService<bool>> ToggleAtivaAsync(long id)
        {
            try
            {
                var etiqueta = await _context.TB_ETIQUETA.FindAsync(id);

                if (etiqueta == null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Etiqueta não encontrada."
                    };
                }

                // ATIVA 1 becomes 0, while 0 or null becomes 1. BAIXA is stamped with the current
                // time when the label is deactivated and cleared when it is reactivated.
                etiqueta.ATIVA = etiqueta.ATIVA == 1 ? 0 : 1;
                etiqueta.BAIXA = etiqueta.ATIVA == 0 ? DateTime.Now : null;

                await _context.SaveChangesAsync();

                // The status word is read after saving, from the new ATIVA value.
                string status = etiqueta.ATIVA == 1 ? "ativada" : "inativada";
                return new ApiDataService<bool>
                {
                    Data = true,
                    MessageError = $"Etiqueta {status} com sucesso."
                };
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
        /// Lists active labels created within the last dias days, newest first, with ties broken by
        /// the larger ID_ETIQUETA.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetEtiquetasUltimosDiasAsync(long dias)
        {
            try
            {
                // Zero or negative input falls back to 30 days, and 366 or more is refused before
                // any query. Example: dias = 7 gives a cutoff of now minus seven days with the
                // time of day included. A label created seven days and one hour ago is therefore
                // excluded.
                dias = dias < 1 ? 30 : dias;
                if (dias >= 366)
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada nos últimos 365 dias."
                    };
                }

                // Uses local time, the same clock CreateAsync writes into DATA_CRIACAO.
                var dataLimite = DateTime.Now.AddDays(-dias);

                var etiquetas = await _context.TB_ETIQUETA
                    .Where(e => e.DATA_CRIACAO >= dataLimite
                           && e.ATIVA == 1)
                    .OrderByDescending(e => e.DATA_CRIACAO)
                    .ThenByDescending(e => e.ID_ETIQUETA)
                    .ToListAsync();

                if (etiquetas == null || !etiquetas.Any())
                {
                    return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada nos últimos 365 dias."
                    };
                }

                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    Data = etiquetas,
                    MessageError = $"Foram encontradas {etiquetas.Count} etiquetas nos últimos 365 dias."
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = $"Erro ao buscar etiquetas: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Returns the lot number of a label. A missing label and a label with null N_LOTE produce
        /// two different errors.
        /// </summary>
        public async Task<ApiDataService<int>> GetLoteAsync(long id)
        {
            try
            {
                var etiqueta = await _context.TB_ETIQUETA
                                     .FirstOrDefaultAsync(et => et.ID_ETIQUETA == id);

                if (etiqueta == null)
                {
                    return new ApiDataService<int>
                    {
                        IsError = true,
                        MessageError = "Lote não foi localizado no sistema. Por favor, tente novamente."
                    };
                }

                if (!etiqueta.N_LOTE.HasValue)
                {
                    return new ApiDataService<int>
                    {
                        IsError = true,
                        MessageError = "Número do lote não está disponível para esta etiqueta."
                    };
                }


                return new ApiDataService<int>
                {
                    Data = etiqueta.N_LOTE.Value,
                    IsError = false
                };
            }
            catch (Exception ex)
            {

                return new ApiDataService<int>
                {
                    IsError = true,
                    MessageError = "Ocorreu um erro ao buscar o lote: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Addresses a label to a location in a deposit. The checks run in order: the label exists
        /// in that deposit, the address exists, the product's fixed address (if any) matches, and
        /// the requested quantity fits the balance still to be addressed.
        /// </summary>
        public async Task<ApiDataService<bool>> GravarEnderecamentoAsync(EnderecamentoEtiquetaDto dto)
        {
            // The transaction opens before the try, so a failure to begin it propagates to the
            // caller. Early returns leave it uncommitted, and disposing it through using rolls it
            // back.
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                if (dto is null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Dados inválidos. Verifique as informações da etiqueta."
                    };
                }

                // Tracked query, so the changes made to this entity below are saved through the
                // context.
                var etiqueta = await _context.TB_ETIQUETA
                                    .FirstOrDefaultAsync(e => e.ID_ETIQUETA == dto.Etiqueta
                                                              && e.DEPOSITO == dto.Deposito);
                if (etiqueta is null)
                {
                    return new ApiDataService<bool>()
                    {
                        IsError = true,
                        MessageError = "Lote/Etiqueta não localizado no depósito"
                    };
                }

                // Error text from the address service is passed through when present.
                var enderecoObjeto = await _enderecoService.GetByEnderecoDepositoAsync(dto.Deposito, dto.Endereco);
                if (enderecoObjeto is null || enderecoObjeto.IsError == true)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = enderecoObjeto?.MessageError ?? "Endereço não encontrado ou inválido no depósito informado."
                    };
                }

                // Example: EMP_FIL 10003 gives 3.
                long? parseEmpFil = etiqueta.EMP_FIL % 10000;  //extrai o estab do EMP_FIL, que é no formato EMP+ FIL

                short estab = (short)parseEmpFil!;

                // The Data of the answer is treated below as the product's fixed address when it
                // is not blank.
                var validaEndereco = await _estqService.ValidarSeEnderecoFixoOuDinamicoAsync((int)etiqueta.EMP_FIL, 1, (short)dto.Deposito, etiqueta.C_PROD);
                if (validaEndereco is null || validaEndereco.IsError == true)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = validaEndereco?.MessageError ?? "Produto não encontrado ou inválido no depósito informado."
                    };
                }

                // A blank Data lets the label go to any address. Otherwise the requested address
                // must equal it ignoring case, so "a01" matches "A01".
                if (!string.IsNullOrWhiteSpace(validaEndereco.Data) && !validaEndereco.Data.Equals(dto.Endereco, StringComparison.OrdinalIgnoreCase))
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = $"A etiqueta {dto.Etiqueta} só pode ser endereçada para o endereço fixo {validaEndereco.Data}."
                    };
                }

                // The balance still to be addressed comes from this label's view row in the same
                // deposit, read without tracking.
                var saldoDisponivel = await _context.VwEtiquetaLote
                    .AsNoTracking()
                    .FirstOrDefaultAsync(e => e.IdEtiqueta == etiqueta.ID_ETIQUETA && e.Deposito == etiqueta.DEPOSITO);
                if (saldoDisponivel is null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Erro ao buscar saldo disponível para a etiqueta."
                    };
                }
                // A quantity of 0 skips the balance check; otherwise it must not exceed
                // SaldoAEnder. With SaldoAEnder 5, quantity 5 passes and 6 is refused. If
                // SaldoAEnder is null the comparison is false and the check passes.
                if (dto.Quantidade != 0.0m && dto.Quantidade > saldoDisponivel.SaldoAEnder)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Saldo insuficiente para completar esta tarefa."
                    };
                }

                // Only ENDERECO and ATIVA change on the row; the quantity serves validation alone.
                // Update marks the entity modified, so all of its columns are written.
                etiqueta.ENDERECO = dto.Endereco;
                etiqueta.ATIVA = 1;
                _context.TB_ETIQUETA.Update(etiqueta);

                // The save runs inside the transaction and CommitAsync makes it permanent; if
                // saving throws, the catch rolls it back.
                await _context.SaveChangesAsync();
                await transaction.CommitAsync();
                return new ApiDataService<bool>
                {
                    Data = true,
                    MessageError = "Endereçamento realizado com sucesso."
                };
            }
            catch (Exception ex)
            {
                // The rollback undoes anything written by the save before the error text is built
                // from the exception message.
                await transaction.RollbackAsync();
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro ao gravar endereçamento: {ex.Message}"
                };
            }
        }

        /// <summary>
        /// Writes off a label in one deposit by marking it inactive and stamping BAIXA. Like
        /// GravarEnderecamentoAsync, it runs inside a transaction opened before the try.
        /// </summary>
        public async Task<ApiDataService<bool>> BaixarEtiquetaAsync(long idEtiqueta, int deposito)
        {
            using var transaction = await _context.Database.BeginTransactionAsync();
            try
            {
                // Ids and deposits of zero or less are refused before any query.
                if (idEtiqueta <= 0 || deposito <= 0)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "ID da etiqueta ou depósito inválido. Deve ser maior que zero."
                    };
                }
                var etiqueta = await _context.TB_ETIQUETA
                                .FirstOrDefaultAsync(e => e.ID_ETIQUETA == idEtiqueta
                                                          && e.DEPOSITO == deposito);
                if (etiqueta is null)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada com o ID {idEtiqueta} no depósito {deposito}."
                    };
                }

                // Labels whose ENDERECO is "SEP" are refused and left unchanged; the message sends
                // the user to the billing romaneio screen instead.
                if (etiqueta.ENDERECO == "SEP")
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Etiqueta separada em Romaneio de Faturamento. Não pode ser baixada por essa janela. Acesse Romaneio de Faturamento para estornar a separação."
                    };
                }

                // Unlike ToggleAtivaAsync, this always deactivates. An already inactive label is
                // accepted again, and its BAIXA is overwritten with the current time.
                etiqueta.ATIVA = 0;
                etiqueta.BAIXA = DateTime.Now;

                _context.TB_ETIQUETA.Update(etiqueta);

                await _context.SaveChangesAsync();
                await transaction.CommitAsync();

                return new ApiDataService<bool>
                {
                    Data = true,
                    MessageError = $"Etiqueta {idEtiqueta} baixada com sucesso."
                };
            }
            catch (Exception ex)
            {
                await transaction.RollbackAsync();
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Erro ao baixar etiqueta: {ex.Message}"
                };
            }
        }
    }
}
