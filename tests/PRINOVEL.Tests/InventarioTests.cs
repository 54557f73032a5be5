/*
 * Exercises the inventory HTTP endpoints through the shared test app against seeded Omega data.
 * The constructor seeds one reference with an open and a closed count, a lot-controlled item with
 * an active lot and an item with a fixed shelf. Each test builds an InventarioDto with Contagem,
 * posts it with PostAsync, then checks the ApiDataService answer or reads TB_INV directly. Each
 * test uses its own label numbers, so rows from different tests stay apart in the shared database.
 */
using System.Net.Http.Json;
using Domain.DTOs;
using Domain.Entities;
using Domain.Entities.Views;
using Domain.Models;
using Domain.Shared;
using PRINOVEL.Context;

namespace PRINOVEL.Tests;

/// <summary>
/// Counts in deposit 70, reference REF-INV, area A1, count 1 (open) and count 2 (closed).
/// </summary>
[Collection("App")]
public class InventarioTests
{
    private readonly AppFactory _app;

    public InventarioTests(AppFactory app)
    {
        _app = app;
        // xUnit builds a new instance for every test, but the database is shared across the
        // collection, so this check keeps the seed from being added again and duplicating rows.
        if (app.Db<AppDbContextOmega>().TB_STATUS_INV.Any(s => s.REFERENCIA == "REF-INV"))
            return;
        app.Db<AppDbContextOmega>(db =>
        {
            db.TB_REF_INVENTARIO.Add(new TB_REF_INVENTARIO { REFERENCIA = "REF-INV", PADRAO = 1 });
            db.FILI.Add(new FILI { EMPRESA = 231, FILIAL = 1, ESTAB = 1, DEPOSITO = 70, NOME = "Depósito 70" });
            // QT_ETIQUETA 3 and VALIDARLOCAL true on the open count are the values
            // GetStartContagem returns in the first test.
            db.TB_STATUS_INV.AddRange(
                new TB_STATUS_INV { REFERENCIA = "REF-INV", DEPOSITO = 70, AREA = "A1", CONTAGEM = 1, ST_CONTAGEM = 0, QT_ETIQUETA = 3, VALIDARLOCAL = true },
                new TB_STATUS_INV { REFERENCIA = "REF-INV", DEPOSITO = 70, AREA = "A1", CONTAGEM = 2, ST_CONTAGEM = 1, FIM = DateTime.Now });
            // LOTE_OBR "S" marks ITEM-L as lot-controlled and "N" leaves ITEM-F without lots; the
            // lot test reads this back as LotObrig 'S'.
            db.VW_ESTQ.AddRange(
                new VW_ESTQ { EMP_FIL = 2310001, FILIAL = 1, ESTAB = 1, DEPOSITO = 70, C_PROD = "ITEM-L", LOTE_OBR = "S" },
                new VW_ESTQ { EMP_FIL = 2310001, FILIAL = 1, ESTAB = 1, DEPOSITO = 70, C_PROD = "ITEM-F", LOTE_OBR = "N" });
            // Lot 4455 is the active lot the service fills in when ITEM-L is counted without a
            // lot.
            db.VW_LOTE_ATIVO_FECHAMENTO.Add(new VW_LOTE_ATIVO_FECHAMENTO { CProd = "ITEM-L", Deposito = 70, Lote = 4455 });
            db.EPLT.Add(new EPLT { EmpFil = 2310001, Estab = 1, Deposito = 70, CProd = "ITEM-L", Lote = 4455 });
            // Prateleira "F-01" is the fixed address that counts of ITEM-F are compared against.
            db.ESTQ.Add(new ESTQ { EmpFil = 2310001, Estab = 1, Deposito = 70, CProd = "ITEM-F", Prateleira = "F-01" });
        });
    }

    /// <summary>
    /// The lote argument is sent as Lote, and the ITEM-F tests use it to carry the shelf ("F-01"
    /// passes, "X-99" fails); the default count 1 is the open one.
    /// </summary>
    private static InventarioDto Contagem(int etiqueta, string item, string? lote = null, int contagem = 1) => new()
    {
        Etiqueta = etiqueta, Origem = "COL", Referencia = "REF-INV", Contagem = contagem, Ficha = 1, CodItem = item, Lote = lote,
        Quantidade = 5, Setor = "A1", Usuario = "teste", Empresa = 231, Filial = 1, Estab = 1, Deposito = 70
    };

    /// <summary>
    /// The service reports refusals as IsError and MessageError in the body, so callers read the
    /// answer rather than the status code.
    /// </summary>
    private async Task<ApiDataService<InventarioDto>> PostAsync(HttpClient client, InventarioDto dto) =>
        (await (await client.PostAsJsonAsync("api/Inventario/PostInventario", dto)).Content.ReadFromJsonAsync<ApiDataService<InventarioDto>>())!;

    [Fact]
    public async Task Reference_and_start_of_a_count()
    {
        var client = await _app.ClientAsync();
        var referencia = await client.GetFromJsonAsync<ApiDataService<EndReferencia>>("api/Inventario/GetRef");
        Assert.Equal("REF-INV", referencia!.Data!.Referencia);
        // Reads the same reference through the service directly, so the HTTP answer and the
        // service agree.
        Assert.Equal("REF-INV", (await _app.Service<PRINOVEL.Interfaces.IDepositoService>().GetRefAsync()).Data!.REFERENCIA);
        var deposito = Assert.Single(referencia.Data.Deposito, d => d.DepositoId == 70);
        Assert.True(deposito.TemContagem);
        // The first address must be A1 on count 1, the open count, not the closed count 2.
        Assert.Equal(("A1", 1), (deposito.Endereco![0].LocalContagem, deposito.Endereco[0].ContagemAtual));

        // Item1 to Item5 carry deposit, name, area, reference and count; area B9 on the next call
        // has no status row, so that answer is an error.
        var inicio = await client.GetFromJsonAsync<ApiDataService<EndReferenciaDto>>("api/Inventario/GetStartContagem?Item1=70&Item2=Depósito 70&Item3=A1&Item4=REF-INV&Item5=1");
        Assert.Equal((1, 3, true), (inicio!.Data!.ContagemAtual, inicio.Data.QtdEtiqueta, inicio.Data.ValidarLocal));
        var fechada = await client.GetFromJsonAsync<ApiDataService<EndReferenciaDto>>("api/Inventario/GetStartContagem?Item1=70&Item2=x&Item3=B9&Item4=REF-INV&Item5=1");
        Assert.True(fechada!.IsError);
    }

    [Fact]
    public async Task A_count_is_saved_listed_and_deleted()
    {
        var client = await _app.ClientAsync();
        // "F-01" matches the fixed shelf, so the save passes, and the success text arrives in
        // MessageError.
        var salvo = await PostAsync(client, Contagem(7101, "ITEM-F", "F-01"));
        Assert.Equal("Dados gravados com sucesso!", salvo.MessageError);

        var lista = new InventarioGetListDto { Referencia = "REF-INV", Usuario = "teste", Contagem = 1, Deposito = 70, Setor = "A1" };
        var linhas = await (await client.PostAsJsonAsync("api/Inventario/PostAllContagemUser", lista)).Content.ReadFromJsonAsync<ApiDataService<List<InventarioDto>>>();
        var linha = Assert.Single(linhas!.Data!, l => l.Etiqueta == 7101);

        // HttpClient.DeleteAsync takes no body, so the delete is built as a request message that
        // carries the listed row as JSON.
        var request = new HttpRequestMessage(HttpMethod.Delete, "api/Inventario/DeleteInventario") { Content = JsonContent.Create(linha) };
        var apagado = await (await client.SendAsync(request)).Content.ReadFromJsonAsync<ApiDataService<bool>>();
        Assert.True(apagado!.Data);
        // The label number is stored as the TB_INV ID, so checking ID 7101 confirms the row is
        // gone.
        Assert.False(_app.Db<AppDbContextOmega>().TB_INV.Any(i => i.ID == 7101));
    }

    [Fact]
    public async Task A_count_is_refused_when_closed_or_the_code_is_unknown()
    {
        var client = await _app.ClientAsync();
        // Three refusals: count 2 was seeded closed, "NENHUM" is in no stock view, and label 0 is
        // not positive.
        Assert.Equal("Contagem nesse local já foi encerrada.", (await PostAsync(client, Contagem(7201, "ITEM-F", "F-01", contagem: 2))).MessageError);
        Assert.Equal("Erro ao gravar contagem: Código informado não localizado", (await PostAsync(client, Contagem(7202, "NENHUM"))).MessageError);
        Assert.Equal("A etiqueta deve ser um número positivo", (await PostAsync(client, Contagem(0, "ITEM-F"))).MessageError);
    }

    [Fact]
    public async Task A_lot_controlled_item_without_batch_takes_the_active_lot()
    {
        var client = await _app.ClientAsync();
        var salvo = await PostAsync(client, Contagem(7301, "ITEM-L"));
        Assert.False(salvo.IsError, salvo.MessageError);
        // With no lot sent, the saved line takes lot 4455 from the active-lot view and 'S' from
        // the stock row.
        Assert.Equal((4455, 'S'), (salvo.Data!.NumLote, salvo.Data.LotObrig));

        var dto = Contagem(7302, "ITEM-L");
        // An explicit NumLote of 1234 differs from the active lot 4455, so the save is refused.
        dto.NumLote = 1234;
        Assert.StartsWith("A operação não pode ser concluída pois a Ordem informada", (await PostAsync(client, dto)).MessageError);
    }

    [Fact]
    public async Task A_fixed_address_must_match_the_one_sent()
    {
        var client = await _app.ClientAsync();
        var errado = await PostAsync(client, Contagem(7401, "ITEM-F", "X-99"));
        Assert.StartsWith("ATENÇÃO: Este produto possui um endereço fixo cadastrado.", errado.MessageError);
        Assert.Contains("• Endereço fixo do produto: F-01", errado.MessageError);
    }

    [Fact]
    public async Task Each_count_line_takes_the_next_sequence()
    {
        var client = await _app.ClientAsync();
        var primeiro = (await PostAsync(client, Contagem(7501, "ITEM-F", "F-01"))).Data!.Sequencia;
        var segundo = (await PostAsync(client, Contagem(7502, "ITEM-F", "F-01"))).Data!.Sequencia;
        // Two saves in a row give consecutive sequences, such as 8 then 9, and the stored SEQ
        // equals the one returned.
        Assert.Equal(primeiro + 1, segundo);
        Assert.Equal(segundo, _app.Db<AppDbContextOmega>().TB_INV.Single(i => i.ID == 7502).SEQ);
    }
}
