namespace Domain.Enums
{
    /// <summary>
    /// Permission codes: a user may use a module when PermissaoUsuario holds its code as IdCod.
    /// </summary>
    public enum Modulos
    {
        PortariaRegistroGetAll = 101,
        PortariaRegistroGetAtivos = 102,
        PortariaRegistroGetById = 103,
        PortariaRegistroGetByMatricula = 104,
        PortariaRegistroCreate = 105,
        PortariaRegistroUpdate = 106,
        PortariaRegistroDelete = 107,
        PortariaRegistroToggleAtivo = 108,
        PlacaAvisos = 201,
        AuditoriaEnviarEmail = 301,
        AuditoriaEmails = 302
    }
}
