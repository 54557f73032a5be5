/*
 * Generates a report from a .rep file in three Windows-only ways. The first loads the report
 * through a non-public LoadFromStream found by reflection, or falls back to a COM object. It then
 * prints the report's metafile to a PDF. The second prints a PDF with the library and then runs a
 * COM designer with a '|'-delimited parameter string. The third only calls the COM handler and
 * parses its '|'-split reply. All work runs synchronously and comes back as a completed task, and
 * exceptions become error results with Data -1.
 */
using System.Reflection;
using System.Runtime.Versioning;
using PRINOVEL.Interfaces;
using Domain.DTOs;
using Domain.Shared;
using Reportman.Reporting;
using Microsoft.CSharp.RuntimeBinder;
using Reportman.Drawing;

namespace PRINOVEL.Services
{
    public class ReportManagerDesignerService : IReportManagerDesignerService
    {



        /// <summary>
        /// Marked Windows-only because it uses COM activation by ProgID.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public Task<ApiDataService<int>> PostReportManagerDesignerAsync(ReportRequestDto request)
        {
            try
            {

                var relFile = @"C:\2025\Reporte_Manager\Exemplo.rep";
                var pdfFile = @"C:\2025\Reporte_Manager\Exemplo.pdf";

                Reportman.Reporting.Report rep = new Reportman.Reporting.Report();

                // 1. Tenta carregar normalmente
                var loadFromStreamMethod = typeof(Reportman.Reporting.Report).GetMethod(
                       "LoadFromStream",
                       BindingFlags.NonPublic | BindingFlags.Instance);

                if (loadFromStreamMethod != null)
                {
                    // The stream is closed as soon as the invoked load returns.
                    using (var fs = new FileStream(relFile, FileMode.Open))
                    {
                        loadFromStreamMethod.Invoke(rep, new object[] { fs });
                    }
                }
                else
                {
                    // Acessa o componente COM ReportMan.Report via late binding
                    var comType = Type.GetTypeFromProgID("ReportMan.Report");
                    dynamic comReport = Activator.CreateInstance(comType);
                    comReport.LoadFromFile(relFile);
                    // In this branch the COM object writes the PDF itself, before the library step
                    // below runs.
                    comReport.PrintToPDF(pdfFile);

                }





                // Configura o output como PDF
                PrintOutPDF pdfOutput = new Reportman.Drawing.PrintOutPDF();

                // After either branch the report is loaded from the file again and its metafile is
                // printed to the same PDF path.
                pdfOutput.FileName = pdfFile;
                rep.LoadFromFile(relFile);

                // Gera o PDF
                pdfOutput.Print(rep.MetaFile);


                rep.LoadFromFile(relFile);
                rep.CreateNew();

                // On success Data keeps its default of 0.
                return Task.FromResult(new ApiDataService<int>
                {
                    IsError = false,
                    MessageError = String.Empty
                });

            }
            catch (Exception ex)
            {
                // Every exception gets the "Erro COM:" prefix, including file or library errors
                // that have nothing to do with COM.
                return Task.FromResult(new ApiDataService<int>
                {
                    Data = -1,
                    IsError = true,
                    MessageError = $"Erro COM: {ex.Message}"
                });
            }
        }


        [SupportedOSPlatform("windows")]
        public Task<ApiDataService<int>> PostReportManagerDesignerAsync2(ReportRequestDto request)
        {
            try
            {
                var relFile = @"C:\2025\Reporte_Manager\Exemplo.rep";

                // Verificar se o arquivo existe
                if (!File.Exists(relFile))
                {
                    throw new FileNotFoundException("Relatório não encontrado", relFile);
                }

                var rep = new Report();
                rep.LoadFromFile(relFile);
                // Configurar relatório
                // Define a propriedade
                rep.AsyncExecution = false;

                var pdfOutput = new PrintOutPDF
                {
                    FileName = Path.ChangeExtension(relFile, ".pdf"),
                    Compressed = true
                };



                pdfOutput.Print(rep.MetaFile);


                // Tenta instanciar o componente COM
                var type = Type.GetTypeFromProgID("ManagerDesigner2.Application")
                          ?? Type.GetTypeFromProgID("ManagerDesigner2.ComHandler");
                if (type == null)
                {
                    return Task.FromResult(new ApiDataService<int>
                    {
                        Data = -1,
                        IsError = true,
                        MessageError = "Componente COM não encontrado"
                    });
                }

                dynamic comApp = Activator.CreateInstance(type);

                // Configuração de parâmetros (ajuste conforme necessário)
                var cabecalho = "2072070001";
                var corpo = "OUT/2029";
                var rodape = "290";

                // 1. CHAMADA CORRETA COM PARÂMETROS
                var parametros = $"CABECALHO={cabecalho}|CORPO={corpo}|RODAPE={rodape}"; // String única com delimitador
                string mensagemRetorno = "";

                // Run receives the report path, the parameter string and a message by reference;
                // this code treats a return of 0 as success.
                int resultado = comApp.Run(
                    @"\\192.168.0.150\Public\PPCP\raldaren\RelEngenharia\PLACA_DE_IDENTIFICADOR_DE_PALETE.rep",
                    parametros,
                    ref mensagemRetorno);


                if (resultado == 0)
                {
                    
                    return Task.FromResult(new ApiDataService<int>
                    {
                        Data = resultado,
                        IsError = false,
                        MessageError = String.Empty
                    });
                }
                else
                {
                    // The COM return code is passed on in Data. Because mensagemRetorno starts as
                    // "", the fallback text appears only if the COM side sets it to null.
                    return Task.FromResult(new ApiDataService<int>
                    {
                        Data = resultado,
                        IsError = true,
                        MessageError = mensagemRetorno ?? "Erro ao gerar relatório"
                    });
                }

            }
            catch (Exception ex)
            {
                return Task.FromResult(new ApiDataService<int>
                {
                    Data = -1,
                    IsError = true,
                    MessageError = $"Erro COM: {ex.Message}"
                });
            }
        }

        /// <summary>
        /// Only the second ProgID is tried, and no PDF is produced here; success depends on the COM
        /// handler's reply text.
        /// </summary>
        [SupportedOSPlatform("windows")]
        public Task<ApiDataService<int>> PostReportManagerDesignerAsync3(ReportRequestDto request)
        {
            try
            {
                var type = Type.GetTypeFromProgID("ManagerDesigner2.ComHandler");
                dynamic? comApp = Activator.CreateInstance(type) ?? null;

                // Parâmetros (ajuste conforme necessário)
                var cabecalho = "2072070001";
                var corpo = "ITEM_EXEMPLO";
                var rodape = "2025-12-31";
                var parametros = $"DESCRICAO={cabecalho}|ITEM={corpo}|VALIDADE={rodape}";
                string mensagemRetorno = "";

                int resultado = comApp.Run(
                    @"\\192.168.0.150\Public\PPCP\raldaren\RelEngenharia\PLACA_DE_IDENTIFICADOR_DE_PALETE.rep",
                    parametros,
                    ref mensagemRetorno);
                // The reply is split on '|', e.g. "SUCESSO|ok" gives ["SUCESSO","ok"]; a null
                // reply gives an empty array.
                var partes = mensagemRetorno?.Split('|') ?? Array.Empty<string>();

                // Success needs both a return code of 0 and a first part that is exactly
                // "SUCESSO", with case respected.
                if (resultado == 0 && partes.Length > 0 && partes[0] == "SUCESSO")
                {

                    return Task.FromResult(new ApiDataService<int>
                    {
                        Data = resultado,
                        IsError = false,
                        MessageError = String.Empty
                    });
                }
                else
                {
                    // The second part of the reply is the error text, e.g. "ERRO|falha" gives
                    // "falha". An empty reply splits into one empty part, so it falls back to
                    // "Erro desconhecido". Data is always -1 here, unlike the second variant.
                    string descricaoErro = (partes.Length > 1) ? partes[1] : "Erro desconhecido";
                    return Task.FromResult(new ApiDataService<int>
                    {
                        Data = -1,
                        IsError = true,
                        MessageError = descricaoErro
                    });
                }

            }
            catch (Exception ex)
            {
                return Task.FromResult(new ApiDataService<int>
                {
                    Data = -1,
                    IsError = true,
                    MessageError = $"Falha na comunicação com o COM: {ex.Message}"
                });
            }
        }
    }
}
