/*
 * Adds a nullable LegalDocumentsAccepted timestamp to AccessControl.CustomerSettingsView and marks
 * every existing row as accepted at migration time.
 */
namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.Data.Entity.Migrations;

    public partial class LegalDocumentAcceptance : DbMigration
    {
        public override void Up()
        {
            AddColumn("AccessControl.CustomerSettingsView", "LegalDocumentsAccepted", c => c.DateTimeOffset(precision: 7));

            // This runs after AddColumn so the column already exists; rows inserted later start as
            // null unless something sets them.
            Sql("UPDATE [AccessControl].[CustomerSettingsView] SET [LegalDocumentsAccepted] = GETUTCDATE()");
        }
        
        public override void Down()
        {
            DropColumn("AccessControl.CustomerSettingsView", "LegalDocumentsAccepted");
        }
    }
}
