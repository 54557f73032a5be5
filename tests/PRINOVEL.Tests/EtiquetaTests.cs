/*
 * Exercises labels over HTTP and through the database: creation, update, toggle and delete,
 * active-only lookups, the recent-days window, a single read during an inventory count, the
 * addressing screen, addressing by label and by lot, fixed addresses, write-off, and the choice of
 * database by the token's environment. Each test uses its own label ids and deposits 60 to 69,
 * since the shared databases keep rows between tests. The helper Enderecamento prepares the active
 * address A-01, a stock row and the lot view a label needs before it can be addressed.
 */
using System.Net;
using System.Net.Http.Json;
using Domain.DTOs;
using Domain.Entities;
using Domain.Entities.Views;
using Domain.Enums;
using Domain.Models;
using Domain.Shared;
using PRINOVEL.Context;

namespace PRINOVEL.Tests;

[Collection("App")]
public class EtiquetaTests(AppFactory app)
{
    /// <summary>
    /// By default a label is active, holds 10, has document 1 and does not require a lot ("N").
    /// </summary>
    private static TB_ETIQUETA Etiqueta(long id, int deposito, int lote, int ativa = 1, decimal quantidade = 10, string cProd = "PRD-ET") => new()
    {
        ID_ETIQUETA = id, EMP_FIL = 2310001, DEPOSITO = deposito, C_PROD = cProd, N_LOTE = lote, N_DOCTO = 1,
        QUANTIDADE = quantidade, ATIVA = ativa, LOTE_OBR = "N", DATA_CRIACAO = DateTime.Now
    };

    /// <summary>
    /// Reads the envelope whatever the status code, so error messages can be checked on 400 and 404
    /// answers too.
    /// </summary>
    private static async Task<ApiDataService<T>> Read<T>(HttpResponseMessage response) =>
        (await response.Content.ReadFromJsonAsync<ApiDataService<T>>())!;

    /// <summary>
    /// An address, a dynamic stock row and the lot's balance view for label id in deposit.
    /// </summary>
    private static void Enderecamento(AppDbContextOmega db, TB_ETIQUETA etiqueta, string? prateleira = null)
    {
        db.TB_ETIQUETA.Add(etiqueta);
        // A-01 is the only address seeded, and it is active.
        db.TB_ENDER.Add(new TB_ENDER { EMPFIL = 2310001, ESTAB = 1, DEPOSITO = etiqueta.DEPOSITO, ENDERECO = "A-01", FL_ATIVO = 'S' });
        db.ESTQ.Add(new ESTQ { EmpFil = 2310001, Estab = 1, Deposito = (short)etiqueta.DEPOSITO, CProd = etiqueta.C_PROD, Prateleira = prateleira });
        // The view offers 10 still to be addressed, the limit the addressing tests push against.
        db.VwEtiquetaLote.Add(new VwEtiquetaLote
        {
            EmpFil = 2310001, Deposito = etiqueta.DEPOSITO, CProd = etiqueta.C_PROD, NLote = etiqueta.N_LOTE!.Value,
            IdEtiqueta = etiqueta.ID_ETIQUETA, Qtde = 10, SaldoLote = 10, QtdEnder = 0, SaldoAEnder = 10
        });
    }

    [Fact]
    public async Task Label_create_update_toggle_and_delete()
    {
        var client = await app.ClientAsync();
        // The label is sent inactive but comes back with ATIVA 1, so creation activates it.
        var criada = await Read<TB_ETIQUETA>(await client.PostAsJsonAsync("api/Etiqueta/Create", Etiqueta(0, 60, 600, ativa: 0)));
        Assert.Equal(1, criada.Data!.ATIVA);
        var id = criada.Data.ID_ETIQUETA;

        var sem = Etiqueta(0, 60, 600);
        // A document number of 0 makes creation fail with 400.
        sem.N_DOCTO = 0;
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("api/Etiqueta/Create", sem)).StatusCode);

        var alterada = Etiqueta(id, 60, 600, quantidade: 33);
        alterada.USUARIO = "outro";
        var update = await Read<TB_ETIQUETA>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/Update", alterada));
        Assert.Equal(33, update.Data!.QUANTIDADE);
        // The USUARIO sent on update is not stored; the row keeps null.
        Assert.Null(app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == id).USUARIO);

        // An active label cannot be deleted, and the reason comes back in MessageError.
        Assert.Equal("Não é possível deletar uma etiqueta ativa.", (await Read<bool>(await client.DeleteAsync($"api/Etiqueta/Delete/{id}"))).MessageError);
        Assert.Equal("Etiqueta inativada com sucesso.", (await Read<bool>(await client.PatchAsync($"api/Etiqueta/ToggleAtiva/{id}", null))).MessageError);
        // Toggling an active label inactivates it and sets its BAIXA field.
        Assert.NotNull(app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == id).BAIXA);
        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"api/EnderecamentoEtiqueta/Delete/{id}")).StatusCode);
        // Toggling after the delete answers 404, which confirms the row is gone.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PatchAsync($"api/Etiqueta/ToggleAtiva/{id}", null)).StatusCode);
    }

    [Fact]
    public async Task Label_lookups_keep_the_active_labels()
    {
        // 6102 shares lot and product with 6101 but is inactive.
        app.Db<AppDbContextOmega>(db => db.TB_ETIQUETA.AddRange(Etiqueta(6101, 61, 610, cProd: "PRD-LK"), Etiqueta(6102, 61, 610, ativa: 0, cProd: "PRD-LK")));
        var client = await app.ClientAsync();

        async Task<List<long>> Ids(string url) =>
            (await client.GetFromJsonAsync<ApiDataService<List<TB_ETIQUETA>>>(url))!.Data!.Select(e => e.ID_ETIQUETA).ToList();

        // Lookups by lot and by product return only the active label.
        Assert.Equal(new long[] { 6101 }, await Ids("api/Etiqueta/GetByLote/610"));
        Assert.Equal(new long[] { 6101 }, await Ids("api/EnderecamentoEtiqueta/GetByProduto/PRD-LK"));
        // GetAll also lists inactive labels, unlike GetAtivas.
        Assert.Contains(6102, await Ids("api/Etiqueta/GetAll"));
        Assert.DoesNotContain(6102, await Ids("api/Etiqueta/GetAtivas"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/Etiqueta/GetByLote/999999")).StatusCode);
    }

    [Fact]
    public async Task Recent_labels_follow_the_window_of_days()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            var recente = Etiqueta(6201, 62, 620);
            // 6201 is 5 days old and 6202 is 40 days old.
            recente.DATA_CRIACAO = DateTime.Now.AddDays(-5);
            var antiga = Etiqueta(6202, 62, 620);
            antiga.DATA_CRIACAO = DateTime.Now.AddDays(-40);
            db.TB_ETIQUETA.AddRange(recente, antiga);
        });
        var client = await app.ClientAsync();

        async Task<List<long>> Ids(int dias) =>
            (await client.GetFromJsonAsync<ApiDataService<List<TB_ETIQUETA>>>($"api/Etiqueta/GetEtiquetasUltimosDias/{dias}"))!.Data!.Select(e => e.ID_ETIQUETA).ToList();

        Assert.Contains(6201, await Ids(10));
        Assert.DoesNotContain(6202, await Ids(10));
        // A window of 0 days leaves out the 40-day-old label.
        Assert.DoesNotContain(6202, await Ids(0));
        Assert.Contains(6202, await Ids(45));
        // This route answers 404 for 366 days even though 6202 falls inside that window.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/EnderecamentoEtiqueta/GetEtiquetasUltimosDias/366")).StatusCode);
    }

    [Fact]
    public async Task A_label_read_in_a_count_answers_its_data_once()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            db.TB_ETIQUETA.Add(Etiqueta(6301, 63, 630, cProd: "PRD-INV"));
            db.ESTQ.Add(new ESTQ { EmpFil = 2310001, Estab = 1, Deposito = 63, CProd = "PRD-INV", Prateleira = "F-63" });
            // The count row marks label 6301 as already read for reference REF-ET, count 2,
            // deposit 63.
            db.TB_INV.Add(new TB_INV { ID = 6301, ORIGEM = "ETQ", REFERENCIA = "REF-ET", CONTAGEM = 2, FICHA = 1, SEQ = 1, DEPOSITO = 63 });
        });
        var client = await app.ClientAsync();

        var lida = await Read<InventarioEtiqueta>(await client.PostAsJsonAsync("api/Etiqueta/PostEtiqueta", new InventarioEtiquetaDto { Etiqueta = 6301, Referencia = "REF-ET", Contagem = 1, Deposito = 63 }));
        Assert.Equal("PRD-INV", lida.Data!.Produto);
        // The fixed address is the product's shelf F-63 from ESTQ, and LoteObrigatorio is false
        // because LOTE_OBR is "N".
        Assert.Equal("F-63", lida.Data.EnderecoFixo);
        Assert.False(lida.Data.LoteObrigatorio);

        var repetida = await Read<InventarioEtiqueta>(await client.PostAsJsonAsync("api/Etiqueta/PostEtiqueta", new InventarioEtiquetaDto { Etiqueta = 6301, Referencia = "REF-ET", Contagem = 2, Deposito = 63 }));
        // The second read, for count 2, matches the stored count row and is refused.
        Assert.Equal("A etiqueta informada já foi lida e efetivada neste depósito e contagem", repetida.MessageError);
    }

    [Fact]
    public async Task Addressing_screen_of_a_label_by_view_or_by_lot()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            Enderecamento(db, Etiqueta(6401, 64, 640));
            // This lot row adds DISP_LOTE 50 and SALDO_LOTE 30 for the lot-based screen.
            db.VW_EPLT.Add(new VW_EPLT { EMP_FIL = 2310001, ESTAB = 1, DEPOSITO = 64, C_PROD = "PRD-ET", LOTE = 640, DISP_LOTE = 50, SALDO_LOTE = 30 });
        });
        var client = await app.ClientAsync();

        var porView = await client.GetFromJsonAsync<ApiDataService<EnderecamentoEtiqueta>>("api/Etiqueta/GetEtiquetaByDepId/6401/64/0");
        // The view-based screen takes 10 from the view's SaldoAEnder and shows "NÃO" because the
        // product has no shelf.
        Assert.Equal(10, porView!.Data!.SaldoAEnderecar);
        Assert.Equal("NÃO", porView.Data.TipoLocal);

        var porLote = await client.GetFromJsonAsync<ApiDataService<EnderecamentoEtiqueta>>("api/Etiqueta/GetById/6401");
        // The lot-based screen takes SaldoDispLote from DISP_LOTE and lists the lot's labels.
        Assert.Equal(50, porLote!.Data!.SaldoDispLote);
        Assert.Equal(20, porLote.Data.SaldoAEnderecar);
        Assert.Equal(6401, Assert.Single(porLote.Data.Etiquetas).NumeroEtiqueta);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/EnderecamentoEtiqueta/GetEtiqueta/999999")).StatusCode);
    }

    [Fact]
    public async Task Addressing_by_label_activates_it_at_the_new_address()
    {
        app.Db<AppDbContextOmega>(db => Enderecamento(db, Etiqueta(6501, 65, 650, ativa: 0)));
        var client = await app.ClientAsync();

        var dto = new EnderecamentoEtiquetaDto { Etiqueta = 6501, Deposito = 65, Endereco = "A-01", Quantidade = 11, TypeTransferencia = 0 };
        // 11 is more than the 10 the view leaves to address, so the request is refused.
        Assert.Equal("Saldo insuficiente para completar esta tarefa.", (await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", dto))).MessageError);

        dto.Quantidade = 4;
        Assert.True((await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", dto))).Data);
        var etiqueta = app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6501);
        // After addressing 4, the label holds address A-01 and is active again.
        Assert.Equal(("A-01", 1), (etiqueta.ENDERECO, etiqueta.ATIVA));
    }

    [Fact]
    public async Task Addressing_by_lot_adds_the_quantity_to_an_active_label()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            // 6601 is active with 5; 6602 is an inactive label of the same lot holding 0; lot 661
            // has only the inactive label 6603.
            Enderecamento(db, Etiqueta(6601, 66, 660, quantidade: 5));
            db.TB_ETIQUETA.Add(Etiqueta(6602, 66, 660, ativa: 0, quantidade: 0));
            db.TB_ETIQUETA.Add(Etiqueta(6603, 66, 661, ativa: 0));
            db.VwEtiquetaLote.Add(new VwEtiquetaLote { EmpFil = 2310001, Deposito = 66, CProd = "PRD-ET", NLote = 661, IdEtiqueta = 6603, SaldoAEnder = 10 });
        });
        var client = await app.ClientAsync();

        var dto = new EnderecamentoEtiquetaDto { Etiqueta = 6601, Deposito = 66, Endereco = "A-01", Quantidade = 3, TypeTransferencia = 1, LoteOF = 660 };
        Assert.True((await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", dto))).Data);
        var db = app.Db<AppDbContextOmega>();
        // Addressing by lot adds 3 to the active label, giving 5 + 3 = 8, and leaves the inactive
        // 6602 at 0.
        Assert.Equal(8, db.TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6601).QUANTIDADE);
        Assert.Equal(0, db.TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6602).QUANTIDADE);

        dto.Quantidade = 100;
        // 100 exceeds the lot's balance, so nothing is recorded.
        Assert.Equal("Quantidade informada excede o saldo do lote.", (await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", dto))).MessageError);

        var soInativas = new EnderecamentoEtiquetaDto { Etiqueta = 6603, Deposito = 66, Endereco = "A-01", Quantidade = 3, TypeTransferencia = 1, LoteOF = 661 };
        // Lot 661 has no active label, so addressing it fails and 6603 keeps no address and stays
        // inactive.
        Assert.Equal("Nenhuma etiqueta disponível para endereçamento neste lote.", (await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", soInativas))).MessageError);
        var inativa = app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6603);
        Assert.Null(inativa.ENDERECO);
        Assert.Equal(0, inativa.ATIVA);
    }

    [Fact]
    public async Task A_product_with_a_fixed_address_is_addressed_only_there()
    {
        // Shelf B-09 gives the product a fixed address.
        app.Db<AppDbContextOmega>(db => Enderecamento(db, Etiqueta(6701, 67, 670, ativa: 0), prateleira: "B-09"));
        var client = await app.ClientAsync();

        var dto = new EnderecamentoEtiquetaDto { Etiqueta = 6701, Deposito = 67, Endereco = "A-01", Quantidade = 1, TypeTransferencia = 0 };
        var result = await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", dto));
        // Addressing to A-01 is refused, the message names the fixed address, and the label stays
        // inactive.
        Assert.Equal("A etiqueta 6701 só pode ser endereçada para o endereço fixo B-09.", result.MessageError);
        Assert.Equal(0, app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6701).ATIVA);
    }

    [Fact]
    public async Task Write_off_deactivates_a_label_unless_it_is_separated()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            db.TB_ETIQUETA.Add(Etiqueta(6801, 68, 680));
            var separada = Etiqueta(6802, 68, 680);
            // ENDERECO "SEP" marks the label as separated.
            separada.ENDERECO = "SEP";
            db.TB_ETIQUETA.Add(separada);
        });
        var client = await app.ClientAsync();

        var baixada = await Read<bool>(await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/BaixarEtiqueta", new EnderecamentoEtiquetaDto { Etiqueta = 6801, Deposito = 68 }));
        // A successful write-off also reports its message in MessageError, and the label becomes
        // inactive.
        Assert.Equal("Etiqueta 6801 baixada com sucesso.", baixada.MessageError);
        Assert.Equal(0, app.Db<AppDbContextOmega>().TB_ETIQUETA.Single(e => e.ID_ETIQUETA == 6801).ATIVA);

        var response = await client.PutAsJsonAsync("api/EnderecamentoEtiqueta/BaixarEtiqueta", new EnderecamentoEtiquetaDto { Etiqueta = 6802, Deposito = 68 });
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        // Writing off a separated label is answered 400, with a message that starts with the
        // romaneio notice.
        Assert.StartsWith("Etiqueta separada em Romaneio de Faturamento.", (await Read<bool>(response)).MessageError);
    }

    [Fact]
    public async Task The_tokens_environment_picks_the_database()
    {
        // Only OmegaTeste holds this lot view row.
        app.Db<AppDbContextOmegaTeste>(db => db.VwEtiquetaLote.Add(new VwEtiquetaLote { EmpFil = 2310001, Deposito = 69, CProd = "PRD-DEV", NLote = 690, IdEtiqueta = 6901, SaldoLote = 3 }));
        const string url = "api/EnderecamentoEtiqueta/GetEtiquetaByDepId/6901/69/0";

        var producao = await app.ClientAsync();
        // A production token reads Omega, where the row is absent, so the answer is 404.
        Assert.Equal(HttpStatusCode.NotFound, (await producao.GetAsync(url)).StatusCode);

        // A Desenvolvimento token reads OmegaTeste and finds the product.
        var desenvolvimento = await app.ClientAsync(environment: EnvironmentEnum.Desenvolvimento);
        Assert.Equal("PRD-DEV", (await desenvolvimento.GetFromJsonAsync<ApiDataService<EnderecamentoEtiqueta>>(url))!.Data!.Codigo);

        // Environment value 3 has no name in the enum. The GET is answered 400 with a plain-text
        // message, while the PUT returns the same message inside the envelope.
        var outro = await app.ClientAsync(environment: (EnvironmentEnum)3);
        var response = await outro.GetAsync(url);
        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Equal("Ambiente não suportado.", await response.Content.ReadAsStringAsync());
        var gravar = await Read<bool>(await outro.PutAsJsonAsync("api/EnderecamentoEtiqueta/GravarEnderecamento", new EnderecamentoEtiquetaDto { Etiqueta = 1, Deposito = 1 }));
        Assert.Equal("Ambiente não suportado.", gravar.MessageError);
    }
}
