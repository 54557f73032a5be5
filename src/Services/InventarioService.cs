/*
 * Serves an inventory counting workflow over one database context. It reports which deposits have
 * open counts for the default reference, opens a count for a deposit and area, and lists, records
 * and deletes counted-label rows in TB_INV. PostInventarioAsync records a row in steps: it checks
 * that the count is still open, runs BuscaMaterialAsync to resolve the item and its lot
 * requirement, runs ValidaOrdemAsync when a lot is required, and checks the fixed address through
 * the stock service. It then derives the next sequence and inserts. BuscaMaterialAsync and
 * ValidaOrdemAsync write back into the same InventarioDto, so later steps read the values they
 * set. Public methods report errors inside ApiDataService instead of throwing, except these two
 * validation helpers, which throw.
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Entities;
using Domain.Models;
using Domain.Shared;
using Infrastructure.Repositories;
using Microsoft.EntityFrameworkCore;
using System;

namespace PRINOVEL.Services;

public class InventarioService : IInventarioService
{
    /// <summary>
    /// Every query and write in this class goes through this context, including SaveChangesAsync in
    /// the delete and insert paths.
    /// </summary>
    private readonly AppDbContextOmega _context;
    private readonly AccessService _accessService;
    private readonly ILoginService _loginService;
    /// <summary>
    /// Used here only for the fixed-address lookup while recording a count.
    /// </summary>
    private readonly IESTQService _estqService;


    public InventarioService(AppDbContextOmega context, AccessService accessService, ILoginService loginService, IESTQService estqService)
    {
        _context = context;
        _accessService = accessService;
        _loginService = loginService;
        _estqService = estqService;
    }

    /// <summary>
    /// Builds the count overview: it takes the first reference flagged as default, then lists the
    /// open count areas of each non-zero deposit for the fixed company, filial and establishment.
    /// If no default exists it returns an error without reading deposits. If several rows are
    /// flagged default, the query has no ordering, so whichever row the database returns first
    /// wins.
    /// </summary>
    public async Task<ApiDataService<EndReferencia>> GetRefAsync()
    {
        try
        {
            // Busca a referência padrão (PADRAO = 1)
            var referenciaPadrao = await _context.TB_REF_INVENTARIO
                .Where(r => r.PADRAO == 1)
                .Select(r => r.REFERENCIA)
                .FirstOrDefaultAsync();

            if (referenciaPadrao == null)
            {
                return new ApiDataService<EndReferencia>
                {
                    IsError = true,
                    MessageError = "Nenhuma referência padrão encontrada."
                };
            }

            // Busca os depósitos para a filial 1, estabelecimento 1 e empresa 231
            var filiais = await _context.FILI
                .Where(fl => fl.FILIAL == 1 && fl.ESTAB == 1 && fl.EMPRESA == 231 && fl.DEPOSITO != 0)
                .OrderBy(fl => fl.DEPOSITO)
                .ToListAsync();

            var depositos = new List<Deposito>();

            // One status query runs per deposit, so database round trips grow with the number of
            // deposits.
            foreach (var fili in filiais)
            {
                // Verifica se existe um registro de inventário aberto para a referência padrão e foi iniciado
                var statusInvRow = await _context.TB_STATUS_INV
                    .Where(si => si.REFERENCIA == referenciaPadrao && si.DEPOSITO == fili.DEPOSITO && si.ST_CONTAGEM == 0)
                    .ToListAsync();

                // Endereco stays null rather than an empty list when the deposit has no open rows,
                // so consumers should check TemContagem or test for null.
                List<Local>? endereco = null;

                if(statusInvRow != null && statusInvRow.Count > 0)
                {
                    endereco = new List<Local>();
                    foreach(var item in statusInvRow)
                    {
                        // Cria o local de contagem
                        endereco.Add(new Local
                        {
                            LocalContagem = item.AREA,
                            ContagemAtual = item.CONTAGEM,
                            QtdEtiqueta = item.QT_ETIQUETA,
                            ValidarLocal = item.VALIDARLOCAL
                        });
                    }
                }

                depositos.Add(new Deposito
                {
                    DepositoId = fili.DEPOSITO,
                    DepositoNome = fili.NOME,
                    TemContagem = statusInvRow.Count > 0 ? true : false,
                    Endereco = endereco
                });
            }

            // Filial is reported as 1, matching the filial filter used in the deposit query above.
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
            return new ApiDataService<EndReferencia>
            {
                IsError = true,
                MessageError = ex.Message
            };
        }
    }

    /// <summary>
    /// Opens one area for counting by finding the first open status row for the deposit, area and
    /// reference. It returns that row's current count number, label quantity and validate-local
    /// flag. Deposit name, area and reference in the result are echoed from the arguments, not read
    /// from the row.
    /// </summary>
    public async Task<ApiDataService<EndReferenciaDto>> GetStartContagemAsync(int deposito, string nome, string local, string referencia, int contagem)
    {
        try
        {
            // Verifica se existe um registro de inventário aberto para o depósito e local especificados
            var statusInv = await _context.TB_STATUS_INV
                .FirstOrDefaultAsync(si => si.DEPOSITO.Equals(deposito) && si.AREA.Equals(local) && si.REFERENCIA == referencia.ToString() && si.ST_CONTAGEM == 0);

            if (statusInv == null)
            {
                return new ApiDataService<EndReferenciaDto>
                {
                    IsError = true,
                    MessageError = "Nenhuma contagem aberta encontrada para o depósito e local especificado."
                };
            }           

            // Cria e retorna o objeto EndReferencia
            var endReferencia = new EndReferenciaDto
            {
                ContagemAtual = statusInv.CONTAGEM,
                DepositoId = statusInv.DEPOSITO,
                DepositoNome = nome,
                Local = local,
                Referencia = referencia,
                ValidarLocal = statusInv.VALIDARLOCAL,
                QtdEtiqueta = statusInv.QT_ETIQUETA,
            };

            return new ApiDataService<EndReferenciaDto>
            {
                Data = endReferencia,
            };
        }
        catch (Exception ex)
        {
            return new ApiDataService<EndReferenciaDto>
            {
                IsError = true,
                MessageError = "Ocorreu um erro ao tentar iniciar a contagem: " + ex.Message
            };
        }
    }

    /// <summary>
    /// Deletes one counted row only when label, reference, origin, sequence and sheet all match. A
    /// missing row returns Data false with IsError set. An exception returns IsError with Data left
    /// at its default.
    /// </summary>
    public async Task<ApiDataService<bool>> DeleteInventarioAsync(InventarioDto data)
    {
        try
        {
            var invRow = await _context.TB_INV
                .FirstOrDefaultAsync(IN => IN.ID == data.Etiqueta
                        && IN.REFERENCIA == data.Referencia
                        && IN.ORIGEM == data.Origem
                        && IN.SEQ == data.Sequencia
                        && IN.FICHA == data.Ficha);
            if (invRow == null)
            {
                return new ApiDataService<bool>
                {
                    Data = false,
                    IsError = true,
                    MessageError = "Registro não encontrado."
                };
            }
            // Remove only marks the tracked entity; the delete reaches the database on the
            // following SaveChangesAsync.
            _context.TB_INV.Remove(invRow);
            await _context.SaveChangesAsync();

            return new ApiDataService<bool>
            {
                Data = true,
                IsError = false,
                MessageError = "Registro excluído com sucesso!"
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
    /// Lists one user's rows for a reference, count number, deposit and sector. An empty result
    /// comes back as an error rather than an empty list, so callers must treat that error as
    /// meaning no rows.
    /// </summary>
    public async Task<ApiDataService<List<InventarioDto>>> GetAllContagemUserAsync(InventarioGetListDto data)
    {
        try
        {
            var invRow = await _context.TB_INV
                .Where(IN => IN.REFERENCIA == data.Referencia
                                        && IN.USUARIO == data.Usuario
                                        && IN.CONTAGEM== data.Contagem
                                        && IN.DEPOSITO == data.Deposito
                                        && IN.SETOR == data.Setor)
                .ToListAsync();

            if (invRow == null || invRow.Count == 0)
            {
                return new ApiDataService<List<InventarioDto>>
                {
                    IsError = true,
                    MessageError = "Nada por aqui :)"
                };
            }
            var list = new List<InventarioDto>();

            foreach(var inv in invRow)
            {
                // Nullable columns collapse to 0, or to the null character for LotObrig, so a
                // stored null and a stored zero look the same to the caller.
                var item = new InventarioDto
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
                    Sequencia = inv.SEQ,
                    DtInclusao = inv.DT_INCL
                };    

                list.Add(item);
            }

            return new ApiDataService<List<InventarioDto>>
            {
                Data = list
            };
        }
        catch (Exception ex)
        {
            return new ApiDataService<List<InventarioDto>>
            {
                IsError = true,
                MessageError = ex.Message
            };
        }
    }

    /// <summary>
    /// Validates and inserts one counted label, returning the enriched DTO or an error result.
    /// Every failure after the first label check, including exceptions thrown by the helpers, is
    /// caught and returned with the save-error prefix. No row is written unless all checks pass.
    /// </summary>
    public async Task<ApiDataService<InventarioDto>> PostInventarioAsync(InventarioDto data)
    {
        ApiDataService<InventarioDto>? ret = null;

        // A null Etiqueta passes this test, because a lifted comparison with null is false; the
        // required-label check further down catches it. For example, Etiqueta -3 stops here, while
        // Etiqueta null goes on to the database checks.
        if (data.Etiqueta <= 0)
            return new ApiDataService<InventarioDto> 
            {
                IsError = true,
                MessageError = "A etiqueta deve ser um número positivo" 
            };

        try
        {            
            // Verifica se a contagem já foi finalizada ou encerrada
            bool validate = await _context.TB_STATUS_INV
                    .AnyAsync(ct => ct.REFERENCIA == data.Referencia
                                && ct.DEPOSITO == data.Deposito
                                && ct.CONTAGEM == data.Contagem
                                && ct.ST_CONTAGEM == 0
                                && ct.FIM == null);

            if (!validate)
                return new ApiDataService<InventarioDto> { IsError = true, MessageError = "Contagem nesse local já foi encerrada." };

            // Validações
            if (await BuscaMaterialAsync(data) == false)
                return new ApiDataService<InventarioDto> { IsError = true, MessageError = "Código informado não localizado" };

            // LotObrig here is the value BuscaMaterialAsync just set from the stock view, not the
            // one the client sent. Comparing its character code to 'S' selects items that require
            // a lot or order. BuscaMaterialAsync signals failure by throwing, so its messages
            // reach the caller through the catch below, prefixed with the save-error text.
            if (Convert.ToInt32(data.LotObrig) == 'S')
            {
                // ValidaOrdemAsync also refreshes Sequencia through CarregarContagemAsync, but the
                // sequence computed further down replaces that value.
                if (await ValidaOrdemAsync(data) == false)
                    return new ApiDataService<InventarioDto> { IsError = true, MessageError = "A operação não pode ser concluída pois a Ordem informada é inválida ou não existe." };
            }

            if (data.Quantidade == 0)
                return new ApiDataService<InventarioDto> { IsError = true, MessageError = "A operação não pode ser concluída pois a Quantidade informada é inválida" };

            // BuscaMaterialAsync already throws for a deposit of zero or less, so a deposit
            // arriving here has passed that check.
            if (data.Deposito == 0)
                return new ApiDataService<InventarioDto> { IsError = true, MessageError = "A operação não pode ser concluída pois o Depósito informado é inválido" };


            // Realiza a busca do endereço fixo do produto (se tiver)
            var valida = await _estqService.GetEnderecoFixoByCProdAsync("2310001", 1, (short)data.Deposito, data.CodItem.Trim());
            // The fixed-address rule applies only when the lookup succeeds; if the stock service
            // returns an error, the entered address is accepted as is. When the lookup succeeds,
            // any difference between the fixed address and Lote rejects the row.
            if (valida.IsError == false)
            {
                if (valida.Data != data.Lote)
                {
                    return new ApiDataService<InventarioDto>
                    {
                        IsError = true,
                        MessageError = $"ATENÇÃO: Este produto possui um endereço fixo cadastrado.\n\n" +
                                      $"• Endereço informado: {data.Lote}\n" +
                                      $"• Endereço fixo do produto: {valida.Data}\n\n" +
                                      $"Por favor, verifique o endereço correto e tente novamente."
                    };
                }
            }

            // Carrega informações de contagem
            await CarregarContagemAsync(data);

            // Incrementa a sequencia
            var seq = await _context.TB_INV
                                .Where(inv => inv.REFERENCIA == data.Referencia
                                          && inv.ORIGEM == data.Origem
                                          && inv.FILIAL == data.Filial
                                          && inv.ESTAB == data.Estab)
                                .MaxAsync(inv => (int?)inv.SEQ);

            // SEQ continues per reference, origin, filial and establishment, across all users and
            // deposits. With no previous row the max is null and the first sequence is 1; with a
            // max of 7 the new row gets 8. This overwrites the Sequencia loaded by
            // CarregarContagemAsync. That lookup used the Ficha sent by the caller, because Ficha
            // is forced to 1 only after it ran.
            data.Sequencia = (seq ?? 0) + 1;

            // Sempre será 1
            data.Ficha = 1;

            // Validação dos campos obrigatórios
            if (data?.Etiqueta == null || data.Etiqueta == 0)
                return new ApiDataService<InventarioDto> 
                { 
                    IsError = true, 
                    MessageError = "A etiqueta é obrigatória e não pode ser zero." 
                };

            // insere nova contagem
            var invRow = new TB_INV
            {
                LOTE = data.Lote,
                ORIGEM = data.Origem,
                ID = data.Etiqueta ?? throw new Exception("Etiqueta obrigatória"),
                OS = data.NumLote,
                QTDE = data.Quantidade,
                COD_ITEM = data.CodItem,
                SETOR = data.Setor,
                USUARIO = data.Usuario,
                EMPRESA = data.Empresa,
                FILIAL = data.Filial,
                ESTAB = data.Estab,
                DEPOSITO = data.Deposito,
                LOTE_OBRIG = data.LotObrig,
                DOCTO = data.Docto,
                REFERENCIA = data.Referencia,
                CONTAGEM = data.Contagem,
                FICHA = data.Ficha,
                FINALIZADA = 0,
                SEQ = data.Sequencia,
                QTDE_2 = data.Quantidade2,
                OBS = data.Observacao,
                DT_INCL = DateTime.Now
            };
            // Add only tracks the new row; the insert and any key or constraint error happen in
            // SaveChangesAsync, which the catch turns into an error result.
            _context.TB_INV.Add(invRow);

            await _context.SaveChangesAsync();            

            // On success, Data is the input DTO after LotObrig, CodItem, Sequencia and Ficha were
            // filled in, and NumLote too when a lot was looked up.
            ret = new ApiDataService<InventarioDto>()
            {
                Data = data,
                MessageError = "Dados gravados com sucesso!"
            };
        }
        catch (Exception ex)
        {
            ret = new ApiDataService<InventarioDto>()
            {
                IsError = true,
                MessageError = "Erro ao gravar contagem: " + ex.Message
            };
        }

        return ret;
    }

    /// <summary>
    /// Looks up the item in the stock view for EMP_FIL 2310001 and the given deposit. It copies the
    /// view's product code into the DTO and sets LotObrig to 'S' when LOTE_OBR is "S" and to 'N'
    /// otherwise. For lot-required items it also fills or checks NumLote. It returns true on
    /// success and throws ApplicationException for each failure; the catch only rethrows.
    /// </summary>
    public async Task<bool> BuscaMaterialAsync(InventarioDto dto)
    {
        if (dto.Deposito <= 0) 
            throw new ApplicationException("A operação não pode ser concluída pois o Depósito informado é inválido");
        try
        {
            // Inicia busca do item informano na tabela ESTQ
            var item = await _context.VW_ESTQ
                .FirstOrDefaultAsync(m => m.C_PROD == dto.CodItem && m.DEPOSITO == dto.Deposito && m.EMP_FIL == 2310001);

            if(item == null) 
                throw new ApplicationException("Código informado não localizado");

            dto.LotObrig = item.LOTE_OBR == "S" ? 'S' : 'N';
            dto.CodItem = item.C_PROD;

            if (Convert.ToInt32(dto.LotObrig) == 'S')
            {
                // A null NumLote prints as an empty string, so this branch covers both null and
                // zero. The DTO then gets the lot of the first active lot row for the item and
                // deposit. Because CProd is fixed by the filter, the ordering effectively picks by
                // SituacaoTributaria.
                if (string.IsNullOrEmpty(dto.NumLote.ToString()) || dto.NumLote == 0)
                {
                    // caso o lote seja null ou vazio realiza a consulta do lote/ordem referente ao item e ao depósito informado
                    var loteAtivo = await _context.VW_LOTE_ATIVO_FECHAMENTO
                        .Where(l => l.CProd == dto.CodItem && 
                                    l.Deposito == dto.Deposito)
                        .OrderBy(l => l.CProd)
                        .ThenBy(l => l.SituacaoTributaria)
                        .FirstOrDefaultAsync();

                    if (loteAtivo == null) 
                       throw new ApplicationException("Não foram encontrados lotes do item nesse depósito. " +
                           "Certifique-se de que o código digitado pertence ao depósito inventariado.");

                    dto.NumLote = Convert.ToInt32(loteAtivo.Lote);
                    return true;
                }

                // Only negative lot numbers reach this throw, since null and zero were handled
                // above; for example, NumLote -2 is rejected here.
                if (dto.NumLote == null || dto.NumLote <= 0) 
                    throw new ApplicationException("Para o item digitado é obrigatório o Lote/OS");

            }

            return true;
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Accepts the lot number as an order if it appears in EPLT for the deposit and item under
    /// EmpFil 2310001 and establishment 1. Failing that, it checks MOPP under company 231, filial 1
    /// and establishment 1. Both lookups trim the item code. On success it marks the DTO as
    /// lot-required and reloads its sequence; errors are written to the console and rethrown to the
    /// caller.
    /// </summary>
    public async Task<bool> ValidaOrdemAsync(InventarioDto dto)
    {
        try
        {
            // Primeiro verifica a tabela EPLT (produção planejada)
            var ordemValida = await _context.EPLT
                .AnyAsync(e => e.Lote == dto.NumLote
                            && e.Deposito == dto.Deposito
                            && e.EmpFil == 2310001
                            && e.Estab == 1
                            && e.CProd == dto.CodItem.Trim());

            // Se não encontrou na EPLT, verifica na MOPP (ordem de produção)
            if (!ordemValida)
            {
                ordemValida = await _context.MOPP
                    .AnyAsync(m => m.NrOp == dto.NumLote
                                && m.Deposito == dto.Deposito
                                && m.Empresa == 231
                                && m.Filial == 1
                                && m.Estab == 1
                                && m.CProd == dto.CodItem.Trim());
            }

            // Se a ordem existe, busca as informações da contagem específica
            if (ordemValida)
            {
                // Define LOTE_OBRIG como 'S' para ordens
                dto.LotObrig = 'S';

                // Busca a contagem executada conforme solicitado
                await CarregarContagemAsync(dto);
            }

            return ordemValida;
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao validar ordem: {ex.Message}");
            throw;
        }
    }

    /// <summary>
    /// Sets Sequencia to the SEQ of the latest row for the same sheet, reference, deposit, sector
    /// and count, taking the highest FICHA and then the highest SEQ. With no such row, Sequencia
    /// keeps whatever value the DTO already had. Errors are logged to the console and rethrown.
    /// </summary>
    private async Task CarregarContagemAsync(InventarioDto dto)
    {
        try
        {
            var contagemEspecifica = await _context.TB_INV
                .Where(inv => inv.FICHA == dto.Ficha
                           && inv.REFERENCIA == dto.Referencia
                           && inv.DEPOSITO == dto.Deposito
                           && inv.SETOR == dto.Setor
                           && inv.CONTAGEM == dto.Contagem)
                .OrderByDescending(inv => inv.FICHA)
                .ThenByDescending(inv => inv.SEQ)
                .FirstOrDefaultAsync();

            var contagens = await _context.TB_INV
                .Where(inv => inv.USUARIO == dto.Usuario
                           && inv.REFERENCIA == dto.Referencia)
                .OrderByDescending(inv => inv.DT_INCL)
                .ToListAsync();

            if(contagemEspecifica != null)
            {
                dto.Sequencia = contagemEspecifica.SEQ;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Erro ao carregar contagem: {ex.Message}");
            throw;
        }
    }

}
