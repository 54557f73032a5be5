/*
 * Declares operations on PortariaRegistro records keyed by an int id: lookup, lists of all, by
 * matricula string and active ones, create, update, delete, activation toggle, and the
 * PortariaEvento list belonging to a record, each result wrapped in ApiDataService.
 */
using Domain.Entities;
using Domain.Shared;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PRINOVEL.Interfaces
{
    public interface IPortariaRegistroService
    {
        Task<ApiDataService<PortariaRegistro>> GetByIdAsync(int registroId);
        Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetAllAsync();
        Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetByMatriculaAsync(string matricula);
        Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetAtivosAsync();
        Task<ApiDataService<PortariaRegistro>> CreateAsync(PortariaRegistro registro);
        Task<ApiDataService<PortariaRegistro>> UpdateAsync(PortariaRegistro registro);
        Task<ApiDataService<bool>> DeleteAsync(int registroId);
        Task<ApiDataService<bool>> ToggleAtivoAsync(int registroId);
        Task<ApiDataService<IEnumerable<PortariaEvento>>> GetEventosByRegistroIdAsync(int registroId);
    }
}
