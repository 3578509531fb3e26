/*
 * Creates the DailyUseCodeEntitySequence sequence in the Stock schema; Down is empty, so a
 * rollback leaves the sequence in place.
 */
namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    
    using Eldatix.TorvaNia.Infrastructure.EntityFramework.Sequences;

    public partial class CodeEntitySequenceAdded : DbMigration
    {
        public override void Up()
        {
            this.CreateSequence("DailyUseCodeEntitySequence", "Stock");
        }

        public override void Down()
        {
        }
    }
}
