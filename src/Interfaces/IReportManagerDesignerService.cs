/*
 * Single call that posts a ReportRequestDto and gets back an int inside ApiDataService.
 */
using Domain.DTOs;
using Domain.Shared;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IReportManagerDesignerService
    {
        Task<ApiDataService<int>> PostReportManagerDesignerAsync(ReportRequestDto request);


    }
}
