using System.CodeDom.Compiler;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;
using System.Resources;

namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed class vendorSettings_currency_precision : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(vendorSettings_currency_precision));

        string IMigrationMetadata.Id
        {
            get { return "202204121411194_vendorSettings_currency_precision"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        public override void Up()
        {
            AlterColumn("Stock.VendorSettings", "CurrencyRationFrom", c => c.Decimal(precision: 36, scale: 18, nullable: true));
            AlterColumn("Stock.VendorSettings", "CurrencyRationTo", c => c.Decimal(precision: 36, scale: 18, nullable: true));
        }
        
        public override void Down()
        {
            AlterColumn("Stock.VendorSettings", "CurrencyRationTo", c => c.Decimal(precision: 18, scale: 2));
            AlterColumn("Stock.VendorSettings", "CurrencyRationFrom", c => c.Decimal(precision: 18, scale: 2));
        }
    }
}
