/*
 * Exposes the user, permission, Portaria and AuditoriaEmail sets on a separate EF Core context. It
 * does not override OnModelCreating, so every key and table mapping comes from EF conventions or
 * entity attributes.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Context
{
    public class AppDbContextRaldaren : DbContext
    {
        public AppDbContextRaldaren(DbContextOptions<AppDbContextRaldaren> options) : base(options) { }
        public DbSet<TB_USER> TB_USER { get; set; }
        public DbSet<PERMISSAO_USER> PERMISSAO_USER { get; set; }
        public DbSet<PermissaoUsuario> PermissaoUsuario { get; set; }
        public DbSet<PortariaEvento> PortariaEvento { get; set; }
        public DbSet<PortariaRegistro> PortariaRegistros { get; set; }
        public DbSet<AuditoriaEmail> AuditoriaEmail { get; set; }
    }
}
