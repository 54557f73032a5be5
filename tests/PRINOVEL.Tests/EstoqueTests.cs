/*
 * Exercises the stock service and its neighbours: ESTQ over HTTP, lookups by product, group,
 * establishment and type, fixed versus dynamic shelf positions, deposits and their addresses, lot
 * balances, and the OmegaTeste variants. The databases are not reset between tests, so each test
 * seeds its own product codes and deposit numbers 40 to 45. Assertions on wide lookups use
 * Contains, since rows from other tests may also match.
 */
using System.Net;
using System.Net.Http.Json;
using Domain.Entities;
using Domain.Entities.Views;
using Domain.Models;
using Domain.Shared;
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using PRINOVEL.InterfaceTeste;

namespace PRINOVEL.Tests;

[Collection("App")]
public class EstoqueTests(AppFactory app)
{
    /// <summary>
    /// Leaving prateleira null gives a dynamic position; a shelf value makes the product's address
    /// fixed at that shelf.
    /// </summary>
    private static ESTQ Estq(string cProd, short deposito = 40, string? prateleira = null) =>
        new() { EmpFil = 2310001, Estab = 1, Deposito = deposito, CProd = cProd, Grupo = 1031234, TipoProd = "PA", Prateleira = prateleira };

    [Fact]
    public async Task ESTQ_create_read_update_and_delete()
    {
        var client = await app.ClientAsync();
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("api/ESTQ/Create", Estq("E-CRUD"))).StatusCode);
        // The second create repeats the same four-part key and must be refused with 400.
        var duplicado = await client.PostAsJsonAsync("api/ESTQ/Create", Estq("E-CRUD"));
        Assert.Equal(HttpStatusCode.BadRequest, duplicado.StatusCode);

        // A row is identified by EmpFil, Estab, Deposito and CProd together.
        const string chave = "empFil=2310001&estab=1&deposito=40&cProd=E-CRUD";
        var alterado = Estq("E-CRUD", prateleira: "P-01");
        var update = await (await client.PutAsJsonAsync("api/ESTQ/Update", alterado)).Content.ReadFromJsonAsync<ApiDataService<ESTQ>>();
        Assert.Equal("P-01", update!.Data!.Prateleira);
        var lido = await client.GetFromJsonAsync<ApiDataService<ESTQ>>($"api/ESTQ/GetById?{chave}");
        Assert.Equal("P-01", lido!.Data!.Prateleira);

        Assert.Equal(HttpStatusCode.OK, (await client.DeleteAsync($"api/ESTQ/Delete?{chave}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"api/ESTQ/GetById?{chave}")).StatusCode);
        // Deleting a row that is already gone answers 404, not 200.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"api/ESTQ/Delete?{chave}")).StatusCode);
    }

    [Fact]
    public async Task ESTQ_lookups_filter_by_product_group_establishment_and_type()
    {
        // Deposit 41 holds only these two rows, so the establishment lookup for it returns exactly
        // them; Order() is needed because no order is guaranteed.
        app.Db<AppDbContextOmega>(db => db.ESTQ.AddRange(Estq("E-LK1", 41), Estq("E-LK2", 41)));
        var client = await app.ClientAsync();

        async Task<List<string>> Codigos(string url) =>
            (await client.GetFromJsonAsync<ApiDataService<List<ESTQ>>>(url))!.Data!.Select(e => e.CProd).ToList();

        Assert.Equal(new[] { "E-LK1" }, await Codigos("api/ESTQ/GetByProduto/E-LK1"));
        Assert.Equal(new[] { "E-LK1", "E-LK2" }, (await Codigos("api/ESTQ/GetByEstabelecimento?estab=1&deposito=41")).Order());
        Assert.Contains("E-LK2", await Codigos("api/ESTQ/GetByGrupo/1031234"));
        Assert.Contains("E-LK2", await Codigos("api/ESTQ/GetByTipoProduto/PA"));
        Assert.Contains("E-LK1", await Codigos("api/ESTQ/GetAll"));
        // A product with no rows is answered 404, not an empty list.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/ESTQ/GetByProduto/NENHUM")).StatusCode);
    }

    [Fact]
    public async Task Fixed_address_lookups_tell_fixed_from_dynamic_positions()
    {
        // E-FIX has shelf F-07 and is fixed; E-DIN has no shelf and is dynamic.
        app.Db<AppDbContextOmega>(db => db.ESTQ.AddRange(Estq("E-FIX", 42, "F-07"), Estq("E-DIN", 42)));
        var estq = app.Service<IESTQService>();

        Assert.Equal("F-07", (await estq.GetEnderecoFixoByCProdAsync("2310001", 1, 42, "E-FIX")).Data);
        Assert.True((await estq.GetEnderecoFixoByCProdAsync("2310001", 1, 42, "E-DIN")).IsError);
        // "abc" cannot become a company-branch number, so the format message is returned instead
        // of a lookup.
        Assert.Equal("Formato inválido para algum dos parâmetros informados.", (await estq.GetEnderecoFixoByCProdAsync("abc", 1, 42, "E-FIX")).MessageError);
        Assert.Equal("Posição é dinâmica (sem prateleira definida).", (await estq.ValidarSeEnderecoFixoOuDinamicoAsync(2310001, 1, 42, "E-DIN")).MessageError);
    }

    [Fact]
    public async Task Deposits_and_their_addresses_come_from_FILI_and_TB_ENDER()
    {
        app.Db<AppDbContextOmega>(db =>
        {
            db.FILI.Add(new FILI { EMPRESA = 231, FILIAL = 1, ESTAB = 1, DEPOSITO = 43, NOME = "Depósito 43" });
            // R1-01 is active ('S') and R1-02 inactive ('N'); R1-02 is also the shelf of product
            // E-END.
            db.TB_ENDER.AddRange(
                new TB_ENDER { EMPFIL = 2310001, ESTAB = 1, DEPOSITO = 43, ENDERECO = "R1-01", RUA = "R1", FL_ATIVO = 'S' },
                new TB_ENDER { EMPFIL = 2310001, ESTAB = 1, DEPOSITO = 43, ENDERECO = "R1-02", RUA = "R1", FL_ATIVO = 'N' });
            db.ESTQ.Add(Estq("E-END", 43, "R1-02"));
        });
        var depositos = await app.Service<IDepositoService>().GetDepositoEndNameAsync();
        var deposito = Assert.Single(depositos.Data!, d => d.Deposito == 43);
        // Only the active address R1-01 is listed for the deposit.
        Assert.Equal(new[] { "R1-01" }, deposito.Enderecos.Select(e => e.Nome));
        Assert.True(deposito.TemRua);

        var endereco = app.Service<IEnderecoService>();
        Assert.Equal(new[] { "R1-01" }, (await endereco.GetEnderecoByDepositoEndLocalAsync(43, "R1")).Data!.Select(e => e.Enderec));
        // PostEnderecoAsync returns both addresses of the street, inactive one included.
        Assert.Equal(2, (await endereco.PostEnderecoAsync(new Endereco { Deposito = 43, Rua = "R1" })).Data!.Count);
        // A direct lookup of the inactive address R1-02 is an error.
        Assert.True((await endereco.GetByEnderecoDepositoAsync(43, "R1-02")).IsError);
        Assert.True((await endereco.PostValidarEnderecoAsync(43, "R1-02")).Data);
        Assert.True((await endereco.PostValidarEnderecoPorDepositoRuaAsync(new Endereco { Deposito = 43, Rua = "R1", Enderec = "R1-01" })).Data);
        Assert.True((await endereco.PostValidateEnderecoAsync(new Endereco { Deposito = 43, Enderec = "R1-01" })).Data);
        // R1-01 is free for another product, while R1-02 is refused because E-END's stock row uses
        // it as its shelf.
        Assert.True((await endereco.PostBuscarEnderecoAsync(43, "R1-01", "E-OUTRO")).Data);
        Assert.Equal("Este endereço já está associado ao produto 'E-END'.", (await endereco.PostBuscarEnderecoAsync(43, "R1-02", "E-OUTRO")).MessageError);
    }

    [Fact]
    public async Task Lot_balances_are_filtered_by_each_argument_given()
    {
        // Two lots of one product, with balances 5 and 7.
        app.Db<AppDbContextOmega>(db => db.VW_EPLT.AddRange(
            new VW_EPLT { EMP_FIL = 2310001, ESTAB = 1, DEPOSITO = 44, C_PROD = "E-LOT", LOTE = 1, SALDO_LOTE = 5 },
            new VW_EPLT { EMP_FIL = 2310001, ESTAB = 1, DEPOSITO = 44, C_PROD = "E-LOT", LOTE = 2, SALDO_LOTE = 7 }));
        var eplt = app.Service<IEPLTService>();

        // The default company-branch and establishment still apply and match these rows.
        Assert.Equal(2, (await eplt.Get_VWEPLT_Async(deposito: 44, cprod: "E-LOT")).Data!.Count());
        Assert.Equal(7, Assert.Single((await eplt.Get_VWEPLT_Async(deposito: 44, cprod: "E-LOT", lote: "2")).Data!).SALDO_LOTE);
        // Lot 3 does not exist, so the result is an error rather than an empty list.
        Assert.True((await eplt.Get_VWEPLT_Async(deposito: 44, cprod: "E-LOT", lote: "3")).IsError);
    }

    [Fact]
    public async Task Teste_services_read_and_write_OmegaTeste()
    {
        // Everything here is seeded only in OmegaTeste.
        app.Db<AppDbContextOmegaTeste>(db =>
        {
            db.TB_REF_INVENTARIO.Add(new TB_REF_INVENTARIO { REFERENCIA = "REF-DEV", PADRAO = 1 });
            db.FILI.Add(new FILI { EMPRESA = 231, FILIAL = 1, ESTAB = 1, DEPOSITO = 45, NOME = "Dev 45" });
            db.TB_ENDER.Add(new TB_ENDER { EMPFIL = 2310001, ESTAB = 1, DEPOSITO = 45, ENDERECO = "D-01", RUA = "D", FL_ATIVO = 'S' });
            db.VW_EPLT.Add(new VW_EPLT { EMP_FIL = 2310001, ESTAB = 1, DEPOSITO = 45, C_PROD = "E-DEV", LOTE = 9 });
        });

        Assert.Equal("REF-DEV", (await app.Service<IDepositoTesteService>().GetRefAsync()).Data!.REFERENCIA);
        Assert.Equal("D-01", Assert.Single((await app.Service<IDepositoTesteService>().GetDepositoEndNameAsync()).Data!, d => d.Deposito == 45).Enderecos[0].Nome);
        Assert.Equal("D", (await app.Service<IEnderecoTesteService>().GetByEnderecoDepositoAsync(45, "D-01")).Data!.Rua);
        Assert.Single((await app.Service<IEPLTTesteService>().Get_VWEPLT_Async(deposito: 45)).Data!);

        var estq = app.Service<IESTQTesteService>();
        Assert.False((await estq.CreateAsync(Estq("E-DEV", 45))).IsError);
        Assert.Equal("E-DEV", (await estq.GetByIdAsync(2310001, 1, 45, "E-DEV")).Data!.CProd);
        // The production stock service cannot see the row created through the Teste service.
        Assert.True((await app.Service<IESTQService>().GetByIdAsync(2310001, 1, 45, "E-DEV")).IsError);

        var inventario = await app.Service<IInventarioTesteService>().PostInventarioAsync(new Domain.DTOs.InventarioDto
        {
            Etiqueta = 1, Registro = 500, Origem = "DEV", Referencia = "REF-DEV", Contagem = 1, Deposito = 45, Filial = 1, Estab = 1, CodItem = "E-DEV", Quantidade = 2, LotObrig = 'N'
        });
        // The first inventory line for this reference gets sequence 1.
        Assert.Equal(1, inventario.Data!.Sequencia);
        // Registro 500 belongs to the login "teste", and that login is what the inventory row
        // stores as its user.
        Assert.Equal("teste", app.Db<AppDbContextOmegaTeste>().TB_INV.Single(i => i.REFERENCIA == "REF-DEV").USUARIO);
    }
}
