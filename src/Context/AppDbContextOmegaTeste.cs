/*
 * Defines a second EF Core context whose key mappings match AppDbContextOmega's for the sets it
 * shares. Its own generic options type lets dependency injection register it against a different
 * connection. It has no sets or keys for VW_LOTE_ATIVO_FECHAMENTO, VW_ESTQ or MOPP.
 */
using Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace PRINOVEL.Context
{
    public class AppDbContextOmegaTeste : DbContext
    {
        /// <summary>
        /// DbContextOptions&lt;AppDbContextOmegaTeste&gt; ties a registration to this class alone,
        /// so this context and the Omega context can live in one container with separate settings.
        /// </summary>
        public AppDbContextOmegaTeste(DbContextOptions<AppDbContextOmegaTeste> options) : base(options) { }
        public DbSet<TB_REF_INVENTARIO> TB_REF_INVENTARIO { get; set; }
        public DbSet<TB_ENDER> TB_ENDER { get; set; }
        public DbSet<FILI> FILI { get; set; }
        public DbSet<TB_STATUS_INV> TB_STATUS_INV { get; set; }
        public DbSet<TB_ETIQUETA> TB_ETIQUETA { get; set; }
        public DbSet<TB_INV> TB_INV { get; set; }        
        public DbSet<ESTQ> ESTQ { get; set; }      
        public DbSet<EPLT> EPLT { get; set; }
       
        public DbSet<Domain.Entities.Views.VW_HIERARQUIA_GRUPOS> VWHIGR { get; set; }
        public DbSet<Domain.Entities.Views.VwEtiquetaLote> VwEtiquetaLote { get; set; }
        public DbSet<Domain.Entities.Views.VW_EPLT> VW_EPLT { get; set; }
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // Key property order sets the order Find takes, e.g. Find(filial, estab, empresa,
            // deposito) for FILI.
            modelBuilder.Entity<FILI>().HasKey(FI => new
            {
                FI.FILIAL,
                FI.ESTAB,
                FI.EMPRESA,
                FI.DEPOSITO
            });

            modelBuilder.Entity<TB_STATUS_INV>().HasKey(SI => new
            {
                SI.REFERENCIA,
                SI.DEPOSITO,
                SI.AREA,
                SI.CONTAGEM
            });

            modelBuilder.Entity<TB_INV>().HasKey(IV => new
            {
                IV.ID,
                IV.ORIGEM,
                IV.REFERENCIA,
                IV.CONTAGEM,
                IV.FICHA,
                IV.SEQ
            });
            modelBuilder.Entity<ESTQ>().HasKey(e => new
            {
                e.EmpFil,
                e.Estab,
                e.Deposito,
                e.CProd
            });

            modelBuilder.Entity<Domain.Entities.Views.VW_HIERARQUIA_GRUPOS>().HasKey(e => new
            {
                e.Empresa,
                e.Grupo
            });

            // No DbSet property names EPGCD, so this call alone adds it to the model.
            modelBuilder.Entity<EPGCD>().HasKey(e => new
            {
                e.Empresa,
                e.Filial,
                e.Codigo,
                e.Filial_Grupo,
                e.Estab_Grupo,
                e.Deposito_Grupo
            });

            modelBuilder.Entity<EPLT>().HasKey(e => new
            {
                e.EmpFil,
                e.Estab,
                e.Deposito,
                e.CProd,
                e.Lote,
            });

            modelBuilder.Entity<Domain.Entities.Views.VwEtiquetaLote>().HasKey(e => new
            {
                e.EmpFil,
                e.Deposito,
                e.CProd,
                e.NLote,
                e.IdEtiqueta,
            });

            // VW_EPLT uses the same five key fields as EPLT, under column-style names, so equal
            // keys give one tracked instance.
            modelBuilder.Entity<Domain.Entities.Views.VW_EPLT>().HasKey(e => new
            {
                e.EMP_FIL,
                e.ESTAB,
                e.DEPOSITO,
                e.C_PROD,
                e.LOTE
            });
      
        }
    }
}
