namespace Eldatix.TorvaNia.Stock.DailyUse.Data.Contexts
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Linq;
    using Configuration;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class TranslationClear_MitedorBrand : DbMigration
    {
        public override void Up()
        {
            if (!ConnectivitySettings.Instance.IsOnPremise)
            {
                return;
            }

            if (SecuritySettings.Instance.Brands?.Count != 1)
            {
                return;
            }

            var brand = SecuritySettings.Instance.Brands.Single();
            if (brand != 2)
            {
                return;
            }

            if (ProductionAddresses.All(address =>
                ConnectivitySettings.Instance.AdministrationBaseUri?.ToLower().Contains(address.ToLower()) != true))
            {
                return;
            }

            Sql("delete from Stock.ItemTranslation");
            Sql("delete from Stock.TranslationEntry");
        }

        public override void Down()
        {
        }

        private static readonly string[] ProductionAddresses = new[]
        {
             "site-one.example",
             "site-two.example",
             "site-three.example",
             "site-four.example",
             "site-five.example"
        };
    }
}
