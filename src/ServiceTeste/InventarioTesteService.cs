/*
 * Serves an inventory-count workflow against one EF Core context: GetRefAsync finds the default
 * count reference and lists the deposits with their open count areas, GetStartContagemAsync checks
 * that one area is still open, PostInventarioAsync records a counted item, GetAllContagemUserAsync
 * lists the current user's items, and DeleteInventarioAsync removes one of them.
 * PostInventarioAsync and GetAllContagemUserAsync first turn the caller's registration number into
 * a login through ILoginService. That login is stored in, and later filtered on, the USUARIO
 * column. Every method catches exceptions and reports them through ApiDataService.IsError and
 * MessageError instead of throwing.
 */
using PRINOVEL.Context;
using PRINOVEL.InterfaceTeste;
using PRINOVEL.Interfaces;
using PRINOVEL.Services;
using Domain;
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Infrastructure.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.OpenApi.Extensions;
using MudBlazor;

namespace PRINOVEL.ServiceTeste
{
    public class InventarioTesteService : IInventarioTesteService
    {
        /// <summary>
        /// Shared by all methods for reads and writes; PostInventarioAsync and
        /// DeleteInventarioAsync commit only their own Add or Remove with a single SaveChangesAsync
        /// call.
        /// </summary>
        private readonly AppDbContextOmegaTeste _context;
        private readonly AccessService _accessService;
        /// <summary>
        /// Resolves a registration number (Registro) into the USERLOGIN value that TB_INV rows
        /// store in USUARIO.
        /// </summary>
        private readonly ILoginService _loginService;
        public InventarioTesteService(AppDbContextOmegaTeste context, AccessService accessService, ILoginService loginService)
        {
            _context = context;
            _accessService = accessService;
            _loginService = loginService;
        }
        /// <summary>
        /// Builds the count setup in two stages: one query for the default reference, then a
        /// TB_STATUS_INV query per deposit row to collect its open areas.
        /// </summary>
        public async Task<ApiDataService<EndReferencia>> GetRefAsync()
        {
            try
            {
                // Takes the REFERENCIA of a row flagged PADRAO == 1; with no ordering, if several
                // rows carry the flag, which one is returned is not fixed by this query.
                var referenciaPadrao = await _context.TB_REF_INVENTARIO
                                    .Where(r => r.PADRAO == 1)
                                    .Select(r => r.REFERENCIA)
                                    .FirstOrDefaultAsync();

                // Without a default reference no deposits are loaded, and the result carries no
                // Data.
                if (referenciaPadrao == null)
                {
                    return new ApiDataService<EndReferencia>()
                    {
                        IsError = true,
                        MessageError = "Nenhuma referência padrão encontrada."
                    };
                }
                // The filter uses fixed company, filial and establishment values and drops deposit
                // 0; the ordering by DEPOSITO gives the order of the returned Deposito list.
                var filiais = await _context.FILI
                 .Where(fl => fl.FILIAL == 1 && fl.ESTAB == 1 && fl.EMPRESA == 231 && fl.DEPOSITO != 0)
                 .OrderBy(fl => fl.DEPOSITO)
                 .ToListAsync();
                var depositos = new List<Deposito>();
                foreach (var fili in filiais)
                {
                    // ST_CONTAGEM == 0 marks an open count, the same test GetStartContagemAsync
                    // applies to a single area.
                    var lstTbStatusInv = await _context.TB_STATUS_INV
                          .Where(si => si.REFERENCIA == referenciaPadrao && si.DEPOSITO == fili.DEPOSITO && si.ST_CONTAGEM == 0)
                          .ToListAsync();

                    // Stays null rather than an empty list when the deposit has no open rows, so
                    // consumers must handle a null Endereco.
                    List<Local>? enderecos = null;
                    if (lstTbStatusInv is { Count: > 0 })
                    {
                        enderecos = new();
                        foreach (var si in lstTbStatusInv)
                        {
                            enderecos.Add(new Local
                            {
                                LocalContagem = si.AREA,
                                ContagemAtual = si.CONTAGEM,
                                QtdEtiqueta = si.QT_ETIQUETA,
                                ValidarLocal = si.VALIDARLOCAL
                            });
                        }
                    }

                    depositos.Add(new Deposito
                    {
                        DepositoId = fili.DEPOSITO,
                        DepositoNome = fili.NOME,
                        TemContagem = lstTbStatusInv?.Count > 0,
                        Endereco = enderecos
                    });
                }
                // Filial is fixed at 1, matching the filial used in the deposit filter above.
                var endReferencia = new EndReferencia
                {
                    Filial = 1,
                    Referencia = referenciaPadrao,
                    Deposito = depositos
                };

                return new ApiDataService<EndReferencia>
                {
                    Data = endReferencia,
                    MessageError = string.Empty
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<EndReferencia>()
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Looks up one open TB_STATUS_INV row for the deposit, area and reference; nome is only
        /// copied into the result, and ContagemAtual comes from the stored row, not from the
        /// contagem argument.
        /// </summary>
        public async Task<ApiDataService<EndReferenciaDto>> GetStartContagemAsync(int deposito, string nome, string local, string referencia, int contagem)
        {
            try
            {
                var resposta = await _context.TB_STATUS_INV
                 .FirstOrDefaultAsync(si => si.DEPOSITO.Equals(deposito) && si.AREA.Equals(local) && si.REFERENCIA == referencia.ToString() && si.ST_CONTAGEM == 0);

                // No match means the area has no open count (or does not exist), and the caller
                // gets an error without Data.
                if (resposta == null)
                {
                    return new ApiDataService<EndReferenciaDto>()
                    {
                        IsError = true,
                        MessageError = "Nenhuma contagem aberta encontrada para o depósito e local especificado."
                    };
                }

                return new ApiDataService<EndReferenciaDto>
                {
                    Data = new EndReferenciaDto
                    {
                        ContagemAtual = resposta.CONTAGEM,
                        DepositoId = resposta.DEPOSITO,
                        DepositoNome = nome,
                        Local = local,
                        Referencia = referencia,
                        ValidarLocal = resposta.VALIDARLOCAL,
                        QtdEtiqueta = resposta.QT_ETIQUETA
                    }
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<EndReferenciaDto>()
                {
                    IsError = true,
                    MessageError = "Ocorreu um erro ao tentar iniciar a contagem: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Resolves the user, computes the next sequence number, inserts one TB_INV row and returns
        /// the same DTO with Sequencia and Ficha filled in.
        /// </summary>
        public async Task<ApiDataService<InventarioDto>> PostInventarioAsync(InventarioDto data)
        {
            try
            {
                // A missing user or a blank login stops the method before any query on TB_INV or
                // any write.
                var userLogin = (await _loginService.GetUserByRecordAsync(data.Registro))?.USERLOGIN;
                if (string.IsNullOrWhiteSpace(userLogin))
                {
                    return new ApiDataService<InventarioDto>()
                    {
                        IsError = true,
                        MessageError = "Usuário não encontrado. Entre em contato com o adminstrador do sistema."
                    };
                }
                // Casting SEQ to int? makes MaxAsync return null on an empty set instead of
                // throwing; the sequence is scoped by reference, origin, filial and establishment,
                // not by deposit or user.
                var lastSequencia = await _context.TB_INV
                    .Where(IN => IN.REFERENCIA == data.Referencia
                          && IN.ORIGEM == data.Origem
                          && IN.FILIAL == data.Filial
                          && IN.ESTAB == data.Estab)
                          .MaxAsync(IN => (int?)IN.SEQ);
                // Example: existing SEQ values 1 to 4 give 4 here and 5 after the increment; with
                // no matching rows the new row gets SEQ 1.
                data.Sequencia = lastSequencia ?? 0;

                data.Sequencia += 1;
                // Every inserted row gets FICHA 1, which DeleteInventarioAsync later uses as part
                // of its key.
                data.Ficha = 1;

                // A null Etiqueta is stored as ID 0, and DT_INCL keeps only the local date, with
                // midnight as the time.
                var inventario = new TB_INV
                {
                    LOTE = data.Lote,
                    ORIGEM = data.Origem,
                    ID = data.Etiqueta ?? 0,
                    OS = data.NumLote,
                    QTDE = data.Quantidade,
                    COD_ITEM = data.CodItem,
                    SETOR = data.Setor,
                    USUARIO = userLogin,
                    EMPRESA = data.Empresa,
                    FILIAL = data.Filial,
                    ESTAB = data.Estab,
                    DEPOSITO = data.Deposito,
                    LOTE_OBRIG = data.LotObrig,
                    DOCTO = data.Docto,
                    REFERENCIA = data.Referencia,
                    CONTAGEM = data.Contagem,
                    SEQ = data.Sequencia,
                    DT_INCL = DateTime.Today,
                    QTDE_2 = data.Quantidade2,
                    OBS = data.Observacao,
                    FICHA = data.Ficha,

                };

                _context.TB_INV.Add(inventario);
                // Saving happens after data was already given its new Sequencia and Ficha, so on
                // failure the caller's DTO still holds those values even though no row exists.
                await _context.SaveChangesAsync();

                // The returned DTO carries the assigned Sequencia and Ficha that a later delete
                // needs to find this row.
                return new ApiDataService<InventarioDto>()
                {
                    Data = data
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<InventarioDto>()
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }
        /// <summary>
        /// Deletes the first TB_INV row matching label, reference, origin, sequence and sheet, the
        /// same values PostInventarioAsync returns.
        /// </summary>
        public async Task<ApiDataService<bool>> DeleteInventarioAsync(InventarioDto data)
        {
            try
            {
                var existente = await _context.TB_INV
                    .FirstOrDefaultAsync(IN => IN.ID == data.Etiqueta && IN.REFERENCIA == data.Referencia && IN.ORIGEM == data.Origem && IN.SEQ == data.Sequencia && IN.FICHA == data.Ficha);

                // A missing row is reported as both IsError and Data false.
                if (existente == null)
                {
                    return new ApiDataService<bool>()
                    {
                        Data = false,
                        IsError = true,
                        MessageError = "Registro não encontrado."
                    };
                }
                _context.TB_INV.Remove(existente);
                await _context.SaveChangesAsync();

                // A success also fills MessageError with a confirmation text, so callers must test
                // IsError and not whether the message is empty.
                return new ApiDataService<bool>()
                {
                    Data = true,
                    IsError = false,
                    MessageError = "Registro excluído com sucesso!"
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool>()
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }

        /// <summary>
        /// Returns the rows the resolved user counted for one reference, origin, count round,
        /// deposit and sector, mapped back into InventarioDto objects.
        /// </summary>
        public async Task<ApiDataService<List<InventarioDto>>> GetAllContagemUserAsync(InventarioGetListDto data)
        {
            try
            {
                var userLogin = (await _loginService.GetUserByRecordAsync(data.Registro))?.USERLOGIN;
                if (string.IsNullOrWhiteSpace(userLogin))
                {
                    return new ApiDataService<List<InventarioDto>>()
                    {
                        IsError = true,
                        MessageError = "Usuário não encontrado. Entre em contato com o adminstrador do sistema."
                    };
                }
                // Rows are matched on the stored login, so rows saved under another login for the
                // same registration number are not returned.
                var inventarios = await _context.TB_INV
                    .Where(IV => IV.REFERENCIA == data.Referencia && IV.ORIGEM == data.Origem && IV.USUARIO == userLogin && IV.CONTAGEM == data.Contagem && IV.DEPOSITO == data.Deposito && IV.SETOR == data.Setor)
                    .ToListAsync();
                // ToListAsync never returns null; an empty result is reported as an error with a
                // friendly message rather than as an empty list.
                if (inventarios == null || inventarios.Count == 0)
                {
                    return new ApiDataService<List<InventarioDto>>()
                    {
                        IsError = true,
                        MessageError = "Nada por aqui :)"
                    };
                }
                // Nullable columns fall back to 0, or to '\0' for LOTE_OBRIG, so a returned zero
                // can mean either a stored zero or a missing value.
                var listInventarios = inventarios.Select(inv => new InventarioDto
                {
                    Origem = inv.ORIGEM,
                    Lote = inv.LOTE,
                    Etiqueta = Convert.ToInt32(inv.ID),
                    NumLote = inv.OS ?? 0,
                    Quantidade = inv.QTDE ?? 0,
                    Quantidade2 = inv.QTDE_2 ?? 0,
                    CodItem = inv.COD_ITEM,
                    Setor = inv.SETOR,
                    Usuario = inv.USUARIO,
                    Empresa = inv.EMPRESA ?? 0,
                    Filial = inv.FILIAL ?? 0,
                    Estab = inv.ESTAB ?? 0,
                    Deposito = inv.DEPOSITO ?? 0,
                    LotObrig = inv.LOTE_OBRIG ?? '\0',
                    Docto = inv.DOCTO ?? 0,
                    Referencia = inv.REFERENCIA,
                    Contagem = inv.CONTAGEM,
                    Ficha = inv.FICHA,
                    Observacao = inv.OBS,
                    Sequencia = inv.SEQ
                }).ToList();

                return new ApiDataService<List<InventarioDto>>()
                {
                    Data = listInventarios
                };
            }
            catch (Exception ex)
            {
                return new ApiDataService<List<InventarioDto>>()
                {
                    IsError = true,
                    MessageError = ex.Message
                };
            }
        }
    }
}
