/*
 * Reads, creates, updates and retires warehouse labels stored in TB_ETIQUETA, and records where
 * their stock is placed (addressing) inside a deposit. Each public operation reports its outcome
 * through ApiDataService, turning exceptions caught in its try block into IsError with a message;
 * success paths also put text in MessageError. Lookups combine the label table with the
 * VwEtiquetaLote and VW_EPLT views for lot balances and ask the stock service for a product's
 * fixed address, while the address service confirms that a target address exists in the deposit.
 * The two addressing flows and BaixarEtiquetaAsync open a database transaction first and commit it
 * only after SaveChangesAsync, so any early return or exception leaves nothing written.
 * GetByIdAsync reuses GetEtiquetaByDepIdAsync with the label's own deposit.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Domain.Entities.Views;
using Domain.Models;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Services;

/// <summary>
/// Keeps no state beyond the injected collaborators, so each call works only from the database and
/// the arguments it receives.
/// </summary>
public class EtiquetaService : IEtiquetaService
{
    /// <summary>
    /// Shared EF Core context: every query, change and transaction in this class goes through it,
    /// so entities tracked in one step of a call are the ones saved later in the same call.
    /// </summary>
    private readonly AppDbContextOmega _context;
    /// <summary>
    /// Answers fixed-address questions for a product: GetEnderecoFixoByCProdAsync feeds the shelf
    /// shown to the user and ValidarSeEnderecoFixoOuDinamicoAsync limits where the addressing flows
    /// may place stock.
    /// </summary>
    private readonly IESTQService _estqService;
    private readonly IEPLTService _epltServico;
    /// <summary>
    /// Confirms that a target address exists in a deposit before either addressing flow changes a
    /// label.
    /// </summary>
    private readonly IEnderecoService _enderecoService;

    public EtiquetaService(AppDbContextOmega context, IESTQService estqService, IEPLTService epltServico, IEnderecoService enderecoService)
    {
        _context = context;
        _estqService = estqService;
        _epltServico = epltServico;
        _enderecoService = enderecoService;
    }

    /// <summary>
    /// Checks a scanned label for an inventory count and returns its data without writing anything.
    /// It fails when the label is unknown, or when TB_INV already holds a row with the same label,
    /// reference, count and deposit, so one label cannot be counted twice in the same count and
    /// deposit.
    /// </summary>
    public async Task<ApiDataService<InventarioEtiqueta>> PostEtiquetaAsync(InventarioEtiquetaDto data)
    {
        try
        {
            var result = await _context.TB_ETIQUETA.FirstOrDefaultAsync(et => et.ID_ETIQUETA == data.Etiqueta);

            if (result == null)
            {
                return new ApiDataService<InventarioEtiqueta>
                {
                    IsError = true,
                    MessageError = "Etiqueta não foi localizada no sistema. Por favor, informe novamente"
                };
            }

            // data.Etiqueta is matched against TB_INV.ID, so the inventory row is keyed by the
            // label number; a different Referencia, Contagem or Deposito lets the same label
            // through again.
            if (await _context.TB_INV.AnyAsync(IV => IV.ID == data.Etiqueta && IV.REFERENCIA == data.Referencia && IV.CONTAGEM == data.Contagem && IV.DEPOSITO == data.Deposito))
            {
                return new ApiDataService<InventarioEtiqueta>
                {
                    IsError = true,
                    MessageError = "A etiqueta informada já foi lida e efetivada neste depósito e contagem"
                };
            }

            // The constant arguments "2310001" and 1 are passed as they stand. C_PROD is trimmed
            // for this lookup while Produto below returns it untrimmed, and only response.Data is
            // read, so an error from the stock service does not stop the label being returned.
            var response = await _estqService.GetEnderecoFixoByCProdAsync("2310001", 1, (short)data.Deposito, result.C_PROD.Trim());
            // Convert.ToInt32 throws OverflowException for an id outside the int range, which the
            // catch turns into an error result. LoteObrigatorio is true for any LOTE_OBR other
            // than null, empty or exactly "N", so "S" and also lowercase "n" both give true.
            return new ApiDataService<InventarioEtiqueta>
            {
                Data = new InventarioEtiqueta
                {
                    NumDocto = result.N_DOCTO,
                    NumLote = result.N_LOTE,
                    Etiqueta = Convert.ToInt32(result.ID_ETIQUETA),
                    Produto = result.C_PROD,
                    Quantidade = result.QUANTIDADE,
                    LoteObrigatorio = string.IsNullOrEmpty(result.LOTE_OBR) || result.LOTE_OBR.Equals("N") ? false : true,
                    EnderecoFixo = response.Data
                }
            };
        }
        catch (Exception ex)
        {
            // Database or service exceptions become an error result carrying only the exception
            // message.
            return new ApiDataService<InventarioEtiqueta>
            {
                IsError = true,
                MessageError = ex.Message
            };
        }
    }

    /// <summary>
    /// Builds the addressing screen for a label in a deposit. Type 0 reads the per-label balances
    /// from VwEtiquetaLote; type 1 reads the label row itself and the lot balance from VW_EPLT.
    /// Both then list the active labels of the same lot, product and deposit and ask for the
    /// product's fixed address.
    /// </summary>
    public async Task<ApiDataService<EnderecamentoEtiqueta>> GetEtiquetaByDepIdAsync(long id, int depos, int typeTransferencia)
    {
        try
        {
            VwEtiquetaLote etiquetaLote = null;
            TB_ETIQUETA etiqueta = null;
            VW_EPLT vw_eplt = null;
            if (typeTransferencia == 0)
            {
                // The projection copies only the columns used below, and AsNoTracking is enough
                // because nothing read in this method is saved.
                etiquetaLote = await _context.VwEtiquetaLote.AsNoTracking()
                    .Where(e => e.IdEtiqueta == id && e.Deposito == depos)
                    .Select(e => new VwEtiquetaLote
                    {
                        EmpFil = e.EmpFil,
                        SaldoLote = e.SaldoLote,
                        QtdEnder = e.QtdEnder,
                        SaldoAEnder = e.SaldoAEnder,
                        Qtde = e.Qtde,
                        CProd = e.CProd,
                        Endereco = e.Endereco,
                        NLote = e.NLote,
                        IdEtiqueta = e.IdEtiqueta,
                        Deposito = e.Deposito
                    })
                    .FirstOrDefaultAsync();
                if (etiquetaLote is null)
                {
                    return new ApiDataService<EnderecamentoEtiqueta>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada com o número {id} para o depósito {depos}."
                    };
                }
            }
            else if (typeTransferencia == 1)
            {
                // Type 1 starts from the label row instead of the balance view; the label must
                // still belong to depos.
                etiqueta = await _context.TB_ETIQUETA.AsNoTracking()
                    .FirstOrDefaultAsync(x => x.ID_ETIQUETA == id && x.DEPOSITO == depos);

                if (etiqueta is null)
                {
                    return new ApiDataService<EnderecamentoEtiqueta>
                    {
                        IsError = true,
                        MessageError = $"Nenhuma etiqueta encontrada com o número {id} para o depósito {depos}."
                    };
                }

                var estabLote = etiqueta.EMP_FIL.ToString();

                // estab is the last character of EMP_FIL's text: for EMP_FIL 10002 the text is
                // "10002", its last character "2" parses to estab 2. When the parse fails, vw_eplt
                // stays null and the lot balances below fall back to 0.
                var estabChar = estabLote?.LastOrDefault().ToString();
                if (short.TryParse(estabChar, out short estab))
                {
                    // Matches VW_EPLT on EMP_FIL, the derived estab, lot, deposit and product,
                    // projecting just DISP_LOTE, SALDO_LOTE, C_PROD and LOTE.
                    vw_eplt = await _context.VW_EPLT.AsNoTracking()
                        .Where(e => e.EMP_FIL == Convert.ToInt32(etiqueta.EMP_FIL.ToString() ?? "0") && e.ESTAB == estab && e.LOTE == etiqueta.N_LOTE && e.DEPOSITO == depos && e.C_PROD == etiqueta.C_PROD)
                        .Select(e => new VW_EPLT
                        {
                            DISP_LOTE = e.DISP_LOTE,
                            SALDO_LOTE = e.SALDO_LOTE,
                            C_PROD = e.C_PROD,
                            LOTE = e.LOTE
                        })
                        .FirstOrDefaultAsync();
                }
            }

            // From here on the product and lot come from whichever source the branch filled, so
            // every later step works on the same lot for both types.
            string codigoProduto = typeTransferencia == 0 ? etiquetaLote.CProd : etiqueta.C_PROD;
            int? numeroLote = typeTransferencia == 0 ? etiquetaLote.NLote : etiqueta.N_LOTE;

            // Sibling labels: every active label (ATIVA 1) of the same lot, product and deposit.
            // The requested label appears in the list only if it is active itself, and for type 1
            // this list also supplies the addressed total.
            var etiquetas = await _context.TB_ETIQUETA.AsNoTracking()
                .Where(e => e.N_LOTE == numeroLote && e.DEPOSITO == depos && e.ATIVA == 1 && e.C_PROD == codigoProduto)
                .Select(e => new Etiqueta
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

            // Type 0 takes the last four digits of EmpFil as the establishment, e.g. 12340002 %
            // 10000 = 2. Type 1 reports 0 here; the estab derived in its branch is used only for
            // the VW_EPLT filter.
            var estabResult = typeTransferencia == 0 ? (short)(etiquetaLote.EmpFil % 10000) : (short)0;
            // Same fixed-address lookup as in PostEtiquetaAsync but with the product code
            // untrimmed; its Data becomes Prateleira, and a non-error answer sets TipoLocal to
            // "SIM".
            var response = await _estqService.GetEnderecoFixoByCProdAsync("2310001", 1, (short)depos, typeTransferencia == 0 ? etiquetaLote.CProd : etiqueta.C_PROD);
            

            // For type 1 the balances are derived: SaldoEnderecado is the sum of the listed active
            // quantities and SaldoAEnderecar is SALDO_LOTE minus that sum. Example: SALDO_LOTE 100
            // with active labels of 30 and 20 gives 50 and 50; with no VW_EPLT row it gives 50 and
            // -50. Ativa is taken from the sibling list, so an inactive requested label reports 0.
            var enderecamentoEtiqueta = typeTransferencia == 0 ? new EnderecamentoEtiqueta
            {
                Etiquetas = etiquetas,
                Estab = estabResult,
                EmpFil = etiquetaLote.EmpFil.ToString(),
                Deposito = depos,
                Endereco = etiquetaLote.Endereco,
                Etiqueta = id,
                LoteOF = etiquetaLote.NLote,
                QtdAEnderecar = etiquetaLote.Qtde ?? 0.0m,
                Codigo = etiquetaLote.CProd,
                SaldoDispLote = etiquetaLote.SaldoLote ?? 0.0m,
                SaldoEnderecado = etiquetaLote.QtdEnder ?? 0.0m,
                SaldoAEnderecar = etiquetaLote.SaldoAEnder ?? 0.0m,
                Prateleira = response.Data,
                Ativa = etiquetas.FirstOrDefault(c => c.NumeroEtiqueta == etiquetaLote.IdEtiqueta)?.Ativa ?? 0,
                TipoLocal = response is null || response.IsError ? "NÃO" : "SIM"
            } : new EnderecamentoEtiqueta
            {
                Etiquetas = etiquetas,
                Estab = estabResult,
                EmpFil = etiqueta.EMP_FIL.ToString(),
                Deposito = depos,
                Endereco = etiqueta.ENDERECO,
                Etiqueta = id,
                LoteOF = etiqueta.N_LOTE,
                QtdAEnderecar = etiqueta.QUANTIDADE ?? 0.0m,
                Codigo = etiqueta.C_PROD,
                SaldoDispLote = vw_eplt?.DISP_LOTE ?? 0,
                SaldoEnderecado = etiquetas.Sum(e => e.Quantidade) ?? 0,
                SaldoAEnderecar = (vw_eplt?.SALDO_LOTE ?? 0) - etiquetas.Sum(e => e.Quantidade) ?? 0,
                Prateleira = response.Data,
                Ativa = etiquetas.FirstOrDefault(c => c.NumeroEtiqueta == id)?.Ativa ?? 0,
                TipoLocal = response is null || response.IsError ? "NÃO" : "SIM"
            };

            // Success also fills MessageError, so callers must test IsError, not the message, to
            // tell outcomes apart.
            return new ApiDataService<EnderecamentoEtiqueta>
            {
                Data = enderecamentoEtiqueta,
                IsError = false,
                MessageError = $"Etiqueta {id} recuperada com sucesso."
            };
        }
        catch (Exception ex)
        {
            // The error text keeps the label id and deposit so the caller sees which lookup
            // failed.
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
            // Only the deposit of the row found here is used; GetEtiquetaByDepIdAsync then queries
            // the label again with that deposit and rebuilds the full screen.
            var etiqueta = await _context.TB_ETIQUETA.AsNoTracking().FirstOrDefaultAsync(e => e.ID_ETIQUETA == id);
            if (etiqueta == null)
            {
                return new ApiDataService<EnderecamentoEtiqueta>
                {
                    IsError = true,
                    MessageError = "Etiqueta não encontrada."
                };
            }
            // Always passes type 1, so the balances come from VW_EPLT and the sibling sum, never
            // from VwEtiquetaLote.
            return await GetEtiquetaByDepIdAsync(id, etiqueta.DEPOSITO, 1);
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
    /// Loads the entire table, active or not, as tracked entities; an empty table is reported as an
    /// error rather than as an empty success.
    /// </summary>
    public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAllAsync()
    {
        try
        {
            var response = await _context.TB_ETIQUETA.ToListAsync();

            if (response == null || !response.Any())
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta encontrada."
                };
            }

            return new ApiDataService<IEnumerable<TB_ETIQUETA>>
            {
                Data = response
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
    /// Only rows with ATIVA exactly 1 are returned; null or any other value is left out. On success
    /// MessageError carries the count.
    /// </summary>
    public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetAtivasAsync()
    {
        try
        {
            var response = await _context.TB_ETIQUETA.Where(e => e.ATIVA == 1).ToListAsync();

            if (response == null || !response.Any())
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta ativa encontrada."
                };
            }

            return new ApiDataService<IEnumerable<TB_ETIQUETA>>
            {
                Data = response,
                MessageError = $"Total de etiquetas ativas encontradas: {response.Count}"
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
    /// Filters by lot and ATIVA 1 across every deposit and product, so inactive labels of the lot
    /// are not returned.
    /// </summary>
    public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByLoteAsync(int lote)
    {
        try
        {
            var response = await _context.TB_ETIQUETA.Where(e => e.N_LOTE == lote && e.ATIVA == 1).ToListAsync();

            if (response == null || !response.Any())
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta encontrada para este lote."
                };
            }

            return new ApiDataService<IEnumerable<TB_ETIQUETA>>
            {
                Data = response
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
    /// Exact equality on C_PROD with the code as given, with no trimming; returns only active
    /// labels, across all deposits.
    /// </summary>
    public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetByProdutoAsync(string codigoProduto)
    {
        try
        {
            var response = await _context.TB_ETIQUETA.Where(e => e.C_PROD == codigoProduto && e.ATIVA == 1).ToListAsync();

            if (response == null || !response.Any())
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta encontrada para este produto."
                };
            }

            return new ApiDataService<IEnumerable<TB_ETIQUETA>>
            {
                Data = response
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
    /// Inserts a new label: N_DOCTO 0 is rejected, and the creation time (local server time) and
    /// ATIVA 1 overwrite whatever the caller sent, so every label created here starts active.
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

            etiqueta.DATA_CRIACAO = DateTime.Now;
            etiqueta.ATIVA = 1;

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
    /// Finds the stored label by ID_ETIQUETA and copies every property of the incoming object onto
    /// it with SetValues, nulls included, so callers must send the complete row.
    /// </summary>
    public async Task<ApiDataService<TB_ETIQUETA>> UpdateAsync(TB_ETIQUETA etiqueta)
    {
        try
        {
            var existingEtiqueta = await _context.TB_ETIQUETA.FirstOrDefaultAsync(e => e.ID_ETIQUETA == etiqueta.ID_ETIQUETA);
            if (existingEtiqueta == null)
            {
                return new ApiDataService<TB_ETIQUETA>
                {
                    IsError = true,
                    MessageError = "Etiqueta não encontrada."
                };
            }

            _context.Entry(existingEtiqueta).CurrentValues.SetValues(etiqueta);
            // DATA_CRIACAO and USUARIO are excluded from the UPDATE, so the values written at
            // insert survive any edit.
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
    /// Hard delete, allowed only for labels whose ATIVA is not 1; active ones must first be
    /// switched off through ToggleAtivaAsync or BaixarEtiquetaAsync. FindAsync looks the id up by
    /// primary key and returns an already tracked instance without a query when there is one.
    /// </summary>
    public async Task<ApiDataService<bool>> DeleteAsync(long id)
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
    /// Flips the active flag: 1 becomes 0, and anything else, including null, becomes 1.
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

            etiqueta.ATIVA = etiqueta.ATIVA == 1 ? 0 : 1;
            // BAIXA records the moment of deactivation and is cleared on reactivation, so this
            // method leaves BAIXA set only while the label is inactive.
            etiqueta.BAIXA = etiqueta.ATIVA == 0 ? DateTime.Now : null;

            await _context.SaveChangesAsync();

            // Status is read after the flip, so the message names the new state.
            var status = etiqueta.ATIVA == 1 ? "ativada" : "inativada";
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
    /// Lists active labels created within the last dias days, newest first and by descending id
    /// within the same timestamp. dias below 1 becomes 30, and 366 or more is rejected before any
    /// query. Example: dias 7 at noon today keeps labels created from noon seven days ago.
    /// </summary>
    public async Task<ApiDataService<IEnumerable<TB_ETIQUETA>>> GetEtiquetasUltimosDiasAsync(long dias)
    {
        try
        {
            dias = dias < 1 ? 30 : dias;
            if (dias >= 366)
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta encontrada nos últimos 365 dias."
                };
            }
            
            // The cutoff uses local server time, the same clock CreateAsync uses to stamp
            // DATA_CRIACAO.
            var dataLimite = DateTime.Now.AddDays(-dias);

            var response = await _context.TB_ETIQUETA
                .Where(e => e.DATA_CRIACAO >= dataLimite && e.ATIVA == 1)
                .OrderByDescending(e => e.DATA_CRIACAO)
                .ThenByDescending(e => e.ID_ETIQUETA)
                .ToListAsync();

            if (response == null || !response.Any())
            {
                return new ApiDataService<IEnumerable<TB_ETIQUETA>>
                {
                    IsError = true,
                    MessageError = "Nenhuma etiqueta encontrada nos últimos 365 dias."
                };
            }

            return new ApiDataService<IEnumerable<TB_ETIQUETA>>
            {
                Data = response,
                MessageError = $"Foram encontradas {response.Count} etiquetas nos últimos 365 dias."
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
    /// Returns just the lot number; a missing label and a label without N_LOTE produce different
    /// errors, and a null lot is never reported as 0.
    /// </summary>
    public async Task<ApiDataService<int>> GetLoteAsync(long id)
    {
        try
        {
            var etiqueta = await _context.TB_ETIQUETA.FirstOrDefaultAsync(et => et.ID_ETIQUETA == id);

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
    /// Places stock at an address inside one transaction. Type 0 addresses a single label with the
    /// given quantity; any other type spreads the quantity over the inactive labels of the lot, or
    /// tops up an active label already at that address. Checks run in order (input, deposit for
    /// type 0, labels, address, fixed-address rule, lot balance), and the first failure returns
    /// before anything is saved.
    /// </summary>
    public async Task<ApiDataService<bool>> GravarEnderecamentoAsync2(EnderecamentoEtiquetaDto dto)
    {
        // The transaction starts before validation; an early return disposes it uncommitted, which
        // rolls it back, and SaveChangesAsync runs only once near the end.
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            if (dto is null)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = "Dados inválidos. Verifique as informações da etiqueta." };
            }

            if (dto.Quantidade <= 0)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = "Quantidade insuficiente para transação" };
            }

            // Deposits 8 and 20 are refused for single-label addressing only; the lot path does
            // not check them.
            if (dto.TypeTransferencia == 0 && (dto.Deposito == 8 || dto.Deposito == 20))
            {
                return new ApiDataService<bool> { IsError = true, MessageError = $"O deposoto {dto.Deposito} não permite endereçamento por etiqueta" };
            }

            List<TB_ETIQUETA> etiquetas;
            if (dto.TypeTransferencia == 0)
            {
                var etiquetaSelecionada = await _context.TB_ETIQUETA
                    .FirstOrDefaultAsync(e => e.ID_ETIQUETA == dto.Etiqueta && e.DEPOSITO == dto.Deposito);

                if (etiquetaSelecionada is null)
                {
                    return new ApiDataService<bool> { IsError = true, MessageError = "Etiqueta não localizada no depósito" };
                }

                // A one-element list lets the shared code below treat both paths through
                // etiquetas.First().
                etiquetas = [etiquetaSelecionada];
            }
            else
            {
                // Candidates for the lot path are the inactive labels (ATIVA 0) of the lot in the
                // deposit, lowest id first, which sets the order the quantity is spread in.
                // Product is not filtered here; the first label's product is used below.
                etiquetas = await _context.TB_ETIQUETA
                    .Where(e => e.N_LOTE == dto.LoteOF && e.DEPOSITO == dto.Deposito && e.ATIVA == 0)
                    .OrderBy(e => e.ID_ETIQUETA)
                    .ToListAsync();

                if (!etiquetas.Any())
                {
                    return new ApiDataService<bool> { IsError = true, MessageError = "Nenhuma etiqueta disponível para o lote informado" };
                }
            }

            // Rejects addresses the address service does not know in this deposit, passing its own
            // message through when there is one.
            var validacaoEndereco = await _enderecoService.GetByEnderecoDepositoAsync(dto.Deposito, dto.Endereco);
            if (validacaoEndereco is null || validacaoEndereco.IsError)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = validacaoEndereco?.MessageError ?? "Endereço não encontrado ou inválido no depósito informado."
                };
            }

            var primeiraEtiqueta = etiquetas.First();
            var estabLote = primeiraEtiqueta.EMP_FIL % 10000;
            short estab = (short)estabLote;
            // The first label's EMP_FIL and product decide the fixed-address rule for the whole
            // request. EMP_FIL.Value throws when EMP_FIL is null, which ends in the catch and a
            // rollback.
            var response = await _estqService.ValidarSeEnderecoFixoOuDinamicoAsync(primeiraEtiqueta.EMP_FIL.Value, 1, (short)dto.Deposito, primeiraEtiqueta.C_PROD);
            if (response is null || response.IsError)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = response?.MessageError ?? "Produto não encontrado ou inválido no depósito informado." };
            }

            // A non-blank Data is the product's fixed address, and the target must match it
            // ignoring case; blank Data puts no limit on the target.
            if (!string.IsNullOrWhiteSpace(response.Data) && !response.Data.Equals(dto.Endereco, StringComparison.OrdinalIgnoreCase))
            {
                return new ApiDataService<bool> { IsError = true, MessageError = $"O produto só pode ser endereçado para o endereço fixo {response.Data}." };
            }

            // Balances come from VwEtiquetaLote for the first label's lot and deposit, covering
            // all labels of that lot together.
            var saldoDisponivel = await _context.VwEtiquetaLote.AsNoTracking()
                .Where(e => e.NLote == primeiraEtiqueta.N_LOTE && e.Deposito == primeiraEtiqueta.DEPOSITO)
                .ToListAsync();

            if (saldoDisponivel == null)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = "Erro ao buscar saldo disponível." };
            }

            // The request may not exceed the sum of SaldoAEnder over the lot, and Sum skips null
            // balances. Example: rows of 30, 40 and null allow up to 70.
            var saldoTotalDisponivel = saldoDisponivel.Sum(x => x.SaldoAEnder);

            if (dto.Quantidade > saldoTotalDisponivel)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = "Quantidade informada excede o saldo disponível." };
            }

            if (dto.TypeTransferencia == 0)
            {
                // First throws when the view has no row for the selected label, which the catch
                // turns into a rollback and an error result. The label then gets the target
                // address, the requested quantity replaces its QUANTIDADE, and it becomes active.
                var  saldoDisponivelParaEtiqueta = saldoDisponivel.First(x => x.IdEtiqueta == primeiraEtiqueta.ID_ETIQUETA).SaldoAEnder;
                
                if (dto.Quantidade > saldoDisponivelParaEtiqueta)
                {
                    return new ApiDataService<bool> { IsError = true, MessageError = "Quantidade excede o saldo da etiqueta." };
                }

                primeiraEtiqueta.ENDERECO = dto.Endereco;
                primeiraEtiqueta.QUANTIDADE = dto.Quantidade;
                primeiraEtiqueta.ATIVA = 1;
                _context.TB_ETIQUETA.Update(primeiraEtiqueta);
            }
            else
            {
                // quantidadeRestante tracks how much of the request still needs a label.
                decimal quantidadeRestante = dto.Quantidade;

                // If an active label of this lot, deposit, product and address already exists, the
                // whole request is added to its QUANTIDADE and the inactive candidates stay
                // untouched.
                var existeEtiquetaComEnderecamentoParcial = await _context.TB_ETIQUETA
                    .FirstOrDefaultAsync(e => e.N_LOTE == dto.LoteOF && e.DEPOSITO == dto.Deposito && e.ENDERECO == dto.Endereco && e.ATIVA == 1 && e.C_PROD == primeiraEtiqueta.C_PROD);

                if (existeEtiquetaComEnderecamentoParcial is not null)
                {
                    existeEtiquetaComEnderecamentoParcial.QUANTIDADE += dto.Quantidade;
                    _context.TB_ETIQUETA.Update(existeEtiquetaComEnderecamentoParcial);
                }

                else
                {
                    // Greedy spread in id order: each candidate's QUANTIDADE is set to min(its
                    // SaldoAEnder, what is left), skipping those with no positive balance.
                    // Example: a request of 50 over balances of 30 and 40 sets the first to 30 and
                    // the second to 20, then stops; labels never reached stay inactive.
                    foreach (var etiqueta in etiquetas)
                    {
                        var saldoAEnderecar = saldoDisponivel.FirstOrDefault(x => x.IdEtiqueta == etiqueta.ID_ETIQUETA)?.SaldoAEnder ?? 0;

                        if (saldoAEnderecar <= 0)
                            continue;

                        var quantidadeParaEtiqueta = Math.Min(saldoAEnderecar, quantidadeRestante);

                        etiqueta.ENDERECO = dto.Endereco;
                        etiqueta.QUANTIDADE = quantidadeParaEtiqueta;
                        etiqueta.ATIVA = 1;
                        _context.TB_ETIQUETA.Update(etiqueta);

                        quantidadeRestante -= quantidadeParaEtiqueta;

                        if (quantidadeRestante <= 0)
                            break;
                    }
                }
            }

            // One SaveChangesAsync writes every label changed above, then the commit makes it
            // visible; a failure in either reaches the catch.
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
            // Undoes anything the failed save may have written before the exception message is
            // reported.
            await transaction.RollbackAsync();
            return new ApiDataService<bool>
            {
                IsError = true,
                MessageError = "Erro ao gravar endereçamento: " + ex.Message
            };
        }
    }

    /// <summary>
    /// Addresses a label, or for type 1 a lot, inside one transaction. Unlike
    /// GravarEnderecamentoAsync2, the label in dto.Etiqueta must exist in the deposit for both
    /// types, its own EMP_FIL and product drive the fixed-address check, and the balance view must
    /// return at least one row for its lot.
    /// </summary>
    public async Task<ApiDataService<bool>> GravarEnderecamentoAsync(EnderecamentoEtiquetaDto dto)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {

            // A null dto and a non-positive quantity share one message.
            if (dto is null || dto.Quantidade <= 0)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Dados inválidos ou quantidade insuficiente."
                };
            }

            var etiqueta = await _context.TB_ETIQUETA.FirstOrDefaultAsync(e => e.ID_ETIQUETA == dto.Etiqueta && e.DEPOSITO == dto.Deposito);
            if (etiqueta is null)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Lote/Etiqueta não localizado no depósito."
                };
            }

            var validacaoEndereco = await _enderecoService.GetByEnderecoDepositoAsync(dto.Deposito, dto.Endereco);
            if (validacaoEndereco is null || validacaoEndereco.IsError)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = validacaoEndereco?.MessageError ?? "Endereço inválido ou não localizado."
                };
            }

            // EMP_FIL.Value throws on a null EMP_FIL, which lands in the catch and rolls back.
            var response = await _estqService.ValidarSeEnderecoFixoOuDinamicoAsync(etiqueta.EMP_FIL.Value, 1, (short)dto.Deposito, etiqueta.C_PROD);
            if (response is null || response.IsError)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = response?.MessageError ?? "Produto inválido ou não localizado."
                };
            }

            if (!string.IsNullOrWhiteSpace(response.Data) && !response.Data.Equals(dto.Endereco, StringComparison.OrdinalIgnoreCase))
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"A etiqueta {dto.Etiqueta} só pode ser endereçada para o endereço fixo {response.Data}."
                };
            }

            // The view rows for the label's lot and deposit; an empty result stops the flow, so a
            // lot absent from the view cannot be addressed here.
            var saldoDisponivel = await _context.VwEtiquetaLote.AsNoTracking()
                .Where(e => e.NLote == etiqueta.N_LOTE && e.Deposito == etiqueta.DEPOSITO)
                .ToListAsync();

            if (saldoDisponivel is null || !saldoDisponivel.Any())
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "Erro ao buscar saldo disponível para a etiqueta."
                };
            }

            if (dto.TypeTransferencia == 0)
            {
                // A missing view row counts as balance 0. The balance check applies only to
                // inactive labels, so an active label is re-addressed with no quantity check, and
                // QUANTIDADE is left unchanged in this type: only the address and the active flag
                // are set.
                var saldoDisponivelParaEtiqueta = saldoDisponivel.FirstOrDefault(x => x.IdEtiqueta == etiqueta.ID_ETIQUETA)?.SaldoAEnder ?? 0;

                if (etiqueta.ATIVA == 0 && (dto.Quantidade <= 0 || dto.Quantidade > saldoDisponivelParaEtiqueta))
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Saldo insuficiente para completar esta tarefa."
                    };
                }

                etiqueta.ENDERECO = dto.Endereco;
                etiqueta.ATIVA = 1;
                _context.TB_ETIQUETA.Update(etiqueta);
            }

            // Types 0 and 1 are separate ifs; any other value changes nothing yet still saves,
            // commits and reports success.
            if (dto.TypeTransferencia == 1)
            {
                // All labels of dto.LoteOF in the deposit, active or not, in the order the
                // database returns them; nothing ties LoteOF to the lot of dto.Etiqueta.
                var etiquetas = await _context.TB_ETIQUETA
                    .Where(x => x.N_LOTE == dto.LoteOF && x.DEPOSITO == dto.Deposito)
                    .ToListAsync();

                if (!etiquetas.Any())
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta disponível para endereçamento neste lote."
                    };
                }

                // The ceiling is the sum of QUANTIDADE across all those labels, inactive ones
                // included; Sum ignores null quantities.
                var saldoTotal = etiquetas.Sum(x => x.QUANTIDADE);
                if (dto.Quantidade > saldoTotal)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Quantidade informada excede o saldo do lote."
                    };
                }

                decimal quantidadeRestante = dto.Quantidade;

                // Only active labels with a positive quantity qualify. The qualifying label gets
                // the address and the whole request added to its QUANTIDADE, and its new total is
                // subtracted from what remains; since that total is at least the request, the loop
                // ends after the first qualifying label. Example: a request of 10 on a label
                // holding 5 leaves it at 15 and quantidadeRestante at -5.
                foreach (var et in etiquetas)
                {
                    if (et.QUANTIDADE <= 0 || et.ATIVA == 0)
                        continue;

                    et.ENDERECO = dto.Endereco;
                    et.ATIVA = 1;
                    et.QUANTIDADE += dto.Quantidade;
                    _context.TB_ETIQUETA.Update(et);

                    quantidadeRestante -= et.QUANTIDADE ?? 0;
                    if (quantidadeRestante <= 0)
                        break;
                }

                // No active label with a positive quantity took the request, so nothing is saved.
                if (quantidadeRestante == dto.Quantidade)
                {
                    return new ApiDataService<bool>
                    {
                        IsError = true,
                        MessageError = "Nenhuma etiqueta disponível para endereçamento neste lote."
                    };
                }
            }

            // A single save and commit covers whichever branch ran.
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
            await transaction.RollbackAsync();
            return new ApiDataService<bool>
            {
                IsError = true,
                MessageError = "Erro ao gravar endereçamento: " + ex.Message
            };
        }
    }

    /// <summary>
    /// Retires a label in a deposit by clearing ATIVA and stamping BAIXA with local time, inside a
    /// transaction; an id or deposit of zero or below is rejected before any query.
    /// </summary>
    public async Task<ApiDataService<bool>> BaixarEtiquetaAsync(long idEtiqueta, int deposito)
    {
        using var transaction = await _context.Database.BeginTransactionAsync();

        try
        {
            if (idEtiqueta <= 0 || deposito <= 0)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = "ID da etiqueta ou depósito inválido. Deve ser maior que zero."
                };
            }

            var etiqueta = await _context.TB_ETIQUETA
                .FirstOrDefaultAsync(e => e.ID_ETIQUETA == idEtiqueta && e.DEPOSITO == deposito);

            if (etiqueta is null)
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Nenhuma etiqueta encontrada com o ID {idEtiqueta} no depósito {deposito}."
                };
            }

            // A label whose address is "SEP" is refused here; the message sends the user to the
            // billing packing-list screen to reverse the separation first.
            if (etiqueta.ENDERECO == "SEP")
            {
                return new ApiDataService<bool>
                {
                    IsError = true,
                    MessageError = $"Etiqueta separada em Romaneio de Faturamento. Não pode ser baixada por essa janela. Acesse Romaneio de Faturamento para estornar a separação."
                };
            }

            // Unlike ToggleAtivaAsync this always sets 0, so calling it on a label that is already
            // inactive only refreshes BAIXA.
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
                MessageError = "Erro ao baixar etiqueta: " + ex.Message
            };
        }
    }
}
