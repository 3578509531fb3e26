namespace Eldatix.TorvaNia.AccessControl.DailyUse.Data
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.5.1")]
    public sealed class AccessPermissions_removal : DbMigration, IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AccessPermissions_removal));

        public override void Up()
        {
            DropForeignKey("AccessControl.UserGroupView", "InternalAccessPermissionId", "AccessControl.AccessPermissionView");
            DropForeignKey("AccessControl.UserView", "InternalAccessPermissionId", "AccessControl.AccessPermissionView");
            DropIndex("AccessControl.UserGroupView", new[] { "InternalAccessPermissionId" });
            DropIndex("AccessControl.UserView", new[] { "InternalAccessPermissionId" });
            Sql("TRUNCATE TABLE AccessControl.AccessPermissionView");
        }

        public override void Down()
        {
            CreateIndex("AccessControl.UserView", "InternalAccessPermissionId");
            CreateIndex("AccessControl.UserGroupView", "InternalAccessPermissionId");
            AddForeignKey("AccessControl.UserView", "InternalAccessPermissionId", "AccessControl.AccessPermissionView", "InternalId", cascadeDelete: true);
            AddForeignKey("AccessControl.UserGroupView", "InternalAccessPermissionId", "AccessControl.AccessPermissionView", "InternalId", cascadeDelete: true);
        }

        string IMigrationMetadata.Id
        {
            get { return "202601121006117_AccessPermissions_removal"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
