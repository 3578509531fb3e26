namespace Eldatix.TorvaNia.Settings.Data.Context
{
	 
	using System.CodeDom.Compiler;
	using global::System.Data.Entity.Migrations;
	using global::System.Data.Entity.Migrations.Infrastructure;
	using global::Eldatix.TorvaNia.Infrastructure.EntityFramework.Indexes;
	using global::System.Resources;
	 
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed class UniqueIndexesAdded : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			this.CreateEntityUniqueIndex("UQ_SettingValue_Business_Id", "Settings", "SettingValue", null, true);
		}
		
		public override void Down()
		{
		}

		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get
			{
				return "201701031217464_UniqueIndexesAdded";
			}
		}
		
		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Source
		{
			get
			{
				return null;
			}
		}
		
		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Target
		{
			get
			{
				return this.Resources.GetString("Target");
			}
		}

		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(UniqueIndexesAdded));
	}
}
