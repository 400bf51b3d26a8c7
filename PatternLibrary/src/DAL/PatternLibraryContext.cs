using PatternLibrary.Models;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.Infrastructure.Annotations;
using System.Security.Cryptography;
using System.Web;

namespace PatternLibrary.DAL
{
    /// <summary>
    /// A context which stores data and methods pertaining to a Database connected to the PatternLibrary
    /// </summary>
    public class PatternLibraryContext : DbContext
    {

        /// <summary>
        /// The PatternLibraryContext constructor
        /// </summary>
        public PatternLibraryContext() : base("PatternLibrary")
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<PatternSet> PatternSets { get; set; }
        /// <summary>
        /// With pluralizing removed, each table takes its entity class name, so this set is stored
        /// in a table named File rather than Patterns.
        /// </summary>
        public DbSet<File> Patterns { get; set; }
        public DbSet<Device> Devices { get; set; }
        public DbSet<ConnectedDevice> ConnectedDevices { get; set; }
        public DbSet<DeviceType> DeviceTypes { get; set; }
        

        /// <summary>
        /// The onModelCreating function automatically configures the contexted database as needed
        /// </summary>
        /// <param name="modelBuilder">An entity framework modelbuilder object which is used to configure the context entity framework settings</param>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Removes plural table names representation.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.PluralizingTableNameConvention>();

            // Disables cascade deletion for many-to-many relationships.
            modelBuilder.Conventions.Remove<System.Data.Entity.ModelConfiguration.Conventions.ManyToManyCascadeDeleteConvention>();

            // Maps the many-to-many relationship between User and PatternSet to a join table
            modelBuilder
                .Entity<User>()
                .HasMany(x => x.PatternSets)
                .WithMany()
                .Map(m =>
                {
                    // Rows here are not removed by cascade, so a user or pattern set still linked
                    // must be unlinked before it can be deleted.
                    m.ToTable("UserPatternSet");
                    // The left key refers to User, where this mapping starts.
                    m.MapLeftKey("UserID");
                    m.MapRightKey("PatternSetID");
                });

            // Adds a unique index on the user id.
            modelBuilder.Entity<User>()
                .Property(x => x.UserID)
                .HasColumnAnnotation(
                IndexAnnotation.AnnotationName,
                new IndexAnnotation(new IndexAttribute("IX_UserID", 1) { IsUnique = true }));

            // The owner column is not nullable, so a pattern set cannot be saved without an owner.
            modelBuilder
                .Entity<PatternSet>()
                .HasRequired(x => x.Owner);
        }
    }
}
