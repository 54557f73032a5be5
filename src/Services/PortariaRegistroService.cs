/*
 * Reads and maintains gate records and their events through one injected EF Core context. Each
 * data method catches its own exceptions and returns an ApiDataService, so callers must check
 * IsError instead of relying on exceptions. Success texts also travel in MessageError. Create and
 * update reject a MATRICULA that another active record already uses. Deletion removes the row,
 * while ToggleAtivoAsync only flips ATIVO and reports a deactivation as "excluído".
 */
using PRINOVEL.Context;
using PRINOVEL.Interfaces;
using Domain.Entities;
using Domain.Shared;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Services
{
    /// <summary>
    /// Holds no state beyond the context, so entities tracked by one call stay tracked for later
    /// calls that use the same context instance.
    /// </summary>
    public class PortariaRegistroService : IPortariaRegistroService
    {
        private readonly AppDbContextRaldaren _context;

        public PortariaRegistroService( AppDbContextRaldaren context)
        {
            _context = context;
        }


        /// <summary>
        /// Queries by REGISTROID with FirstOrDefaultAsync, which always goes to the database,
        /// unlike FindAsync, which first checks tracked entities. A missing id becomes an error
        /// result, not a null Data.
        /// </summary>
        public async Task<ApiDataService<PortariaRegistro>> GetByIdAsync(int registroId)
        {
            try
            {
                var registro = await _context.PortariaRegistros.FirstOrDefaultAsync(r => r.REGISTROID == registroId);
                if (registro == null)
                {
                    return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = "Registro não encontrado." };
                }
                return new ApiDataService<PortariaRegistro> { Data = registro };
            }
            catch (Exception ex)
            {
                return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = ex.Message };
            }
        }

        /// <summary>
        /// Returns every record, of any TIPO and whether active or not. An empty table is reported
        /// as an error, so callers cannot treat an empty list as success.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetAllAsync()
        {
            try
            {
                var registros = await _context.PortariaRegistros.ToListAsync();
                if (registros == null || !registros.Any())
                {
                    return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = "Nenhum registro encontrado." };
                }
                return new ApiDataService<IEnumerable<PortariaRegistro>> { Data = registros };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = ex.Message };
            }
        }

        /// <summary>
        /// Exact equality on MATRICULA; case sensitivity follows the database collation. Inactive
        /// rows are included, so one matricula can return several records, such as an old inactive
        /// one and the current active one.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetByMatriculaAsync(string matricula)
        {
            try
            {
                var registros = await _context.PortariaRegistros.Where(r => r.MATRICULA == matricula).ToListAsync();
                if (registros == null || !registros.Any())
                {
                    return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = "Nenhum registro encontrado." };
                }
                return new ApiDataService<IEnumerable<PortariaRegistro>> { Data = registros };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = ex.Message };
            }
        }

        /// <summary>
        /// Events come back oldest first by DATAEVENTO. The record's existence is not checked, so
        /// an unknown registroId and a record with no events give the same error.
        /// </summary>
        public async Task<ApiDataService<IEnumerable<PortariaEvento>>> GetEventosByRegistroIdAsync(int registroId)
        {
            try
            {
                var eventos = await _context.PortariaEvento.Where(e => e.REGISTROID == registroId).OrderBy(e => e.DATAEVENTO).ToListAsync();
                if (eventos == null || !eventos.Any())
                {
                    return new ApiDataService<IEnumerable<PortariaEvento>> { IsError = true, MessageError = "Nenhum evento encontrado." };
                }
                return new ApiDataService<IEnumerable<PortariaEvento>> { Data = eventos };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<PortariaEvento>> { IsError = true, MessageError = ex.Message };
            }
        }

        public async Task<ApiDataService<IEnumerable<PortariaRegistro>>> GetAtivosAsync()
        {
            try
            {
                // Only active records of type Colaborador, the ones the gate page registers, are
                // listed.
                var registros = await _context.PortariaRegistros.Where(r => r.ATIVO && r.TIPO == TipoRegistroPortaria.Colaborador).ToListAsync();
                if (registros == null || !registros.Any())
                {
                    return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = "Nenhum registro encontrado." };
                }
                // On success the count goes in MessageError, e.g. three rows give "Total de
                // registro encontrados: 3"; only IsError separates this from a failure.
                return new ApiDataService<IEnumerable<PortariaRegistro>> { Data = registros, MessageError = $"Total de registro encontrados: {registros.Count}" };
            }
            catch (Exception ex)
            {
                return new ApiDataService<IEnumerable<PortariaRegistro>> { IsError = true, MessageError = ex.Message };
            }
        }

        /// <summary>
        /// Sets DATACADASTRO to local server time and ATIVO to true, overwriting what the caller
        /// sent. These fields are changed on the passed object even when the duplicate check
        /// rejects it.
        /// </summary>
        public async Task<ApiDataService<PortariaRegistro>> CreateAsync(PortariaRegistro registro)
        {


            try
            {
                registro.DATACADASTRO = DateTime.Now;
                registro.ATIVO = true;


                // Looks for duplicates only among active records, across all TIPO values. An
                // inactive record with the same MATRICULA does not block creation. Unlike the
                // update, DOCUMENTO is not checked here.
                var registroComMatricula = await _context.PortariaRegistros.FirstOrDefaultAsync(r => r.MATRICULA == registro.MATRICULA && r.ATIVO);

                if (registroComMatricula != null)
                {
                    // The message names the TIPO of the incoming record, which may differ from the
                    // type of the record that caused the conflict.
                    return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = $"Já existe um {registro.TIPO.GetDisplayName()} ativo com o número {registro.MATRICULA}." };
                }


                // Add starts tracking the caller's instance, and that same instance is what the
                // method returns.
                _context.PortariaRegistros.Add(registro);
                await _context.SaveChangesAsync();
                return new ApiDataService<PortariaRegistro> { Data = registro, MessageError = "Registro " + registro.COLABORADOR_CONDUTOR + " cadastrado com sucesso." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = ex.Message };
            }
        }

        public async Task<ApiDataService<PortariaRegistro>> UpdateAsync(PortariaRegistro registro)
        {
            try
            {
                // As creation does, the update checks MATRICULA, and also DOCUMENTO, against other
                // active records of any type. AsNoTracking keeps these lookups out of the change
                // tracker, so they add no tracked entities before the row is loaded below.
                var registroComMatricula = await _context.PortariaRegistros
                    .AsNoTracking()
                    .FirstOrDefaultAsync(r => r.MATRICULA == registro.MATRICULA && r.ATIVO && r.REGISTROID != registro.REGISTROID);

                if (registroComMatricula != null)
                {
                    return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = "Já existe um registro ativo com essa matrícula." };
                }

                var registroComDocumento = await _context.PortariaRegistros
                    .AsNoTracking()
                    .FirstOrDefaultAsync(r => r.DOCUMENTO == registro.DOCUMENTO && r.ATIVO && r.REGISTROID != registro.REGISTROID);

                if (registroComDocumento != null)
                {
                    return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = "Já existe um registro ativo com esse documento." };
                }

               
                    // The row is loaded only after both uniqueness checks pass, so an unknown id
                    // that also collides with an active record gets the duplicate message instead
                    // of "não encontrado".
                    var registroExistente = await _context.PortariaRegistros.FindAsync(registro.REGISTROID);
                    if (registroExistente == null)
                    {
                        return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = "Registro não encontrado." };
                    }
                    // SetValues copies every scalar value of the incoming object onto the tracked
                    // row, ATIVO included, so an update can also activate or deactivate a record.
                    _context.Entry(registroExistente).CurrentValues.SetValues(registro);

                    // Evita atualizar o campo DATACADASTRO
                    _context.Entry(registroExistente).Property(r => r.DATACADASTRO).IsModified = false;

                    await _context.SaveChangesAsync();
                
                // Returns the caller's object, not the tracked row, so its DATACADASTRO is
                // whatever the caller supplied, not the stored value.
                return new ApiDataService<PortariaRegistro> { Data = registro, MessageError = "Usuário " + registro.COLABORADOR_CONDUTOR + " alterado com sucesso." };
            }
            catch (Exception ex)
            {
                return new ApiDataService<PortariaRegistro> { IsError = true, MessageError = ex.Message };
            }
        }

        /// <summary>
        /// Removes the row permanently, whereas ToggleAtivoAsync keeps it and only changes ATIVO.
        /// </summary>
        public async Task<ApiDataService<bool>> DeleteAsync(int registroId)
        {
            try
            {
                var registro = await _context.PortariaRegistros.FindAsync(registroId);
                if (registro == null)
                {
                    return new ApiDataService<bool> { IsError = true, MessageError = "Registro não encontrado." };
                }
                _context.PortariaRegistros.Remove(registro);
                await _context.SaveChangesAsync();
                return new ApiDataService<bool> { Data = true, MessageError = "Registro excluído  com sucesso" };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = ex.Message };
            }
        }

        public async Task<ApiDataService<bool>> ToggleAtivoAsync(int registroId)
        {
            try
            {
                var registro = await _context.PortariaRegistros.FindAsync(registroId);
                if (registro == null)
                {
                    return new ApiDataService<bool> { IsError = true, MessageError = "Registro não encontrado." };
                }
                // The flipped value is saved first, and the message below is then chosen from the
                // new state.
                registro.ATIVO = !registro.ATIVO;
                await _context.SaveChangesAsync();

                // If ATIVO goes from true to false the text is "excluído"; from false to true it
                // is "ativado".
                var msg = !registro.ATIVO ? "excluído": "ativado";

                return new ApiDataService<bool> { Data = true, MessageError = $"Funcionário {registro.COLABORADOR_CONDUTOR} {msg} com sucesso" };
            }
            catch (Exception ex)
            {
                return new ApiDataService<bool> { IsError = true, MessageError = ex.Message };
            }
        }
    }
}
