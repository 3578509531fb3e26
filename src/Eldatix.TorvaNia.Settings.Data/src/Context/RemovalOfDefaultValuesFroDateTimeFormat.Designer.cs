namespace Eldatix.TorvaNia.Settings.Data.Context
{
	 
	using System.CodeDom.Compiler;
	using global::System.Data.Entity.Migrations;
	using global::System.Data.Entity.Migrations.Infrastructure;
	using global::System.Resources;
	 
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed class RemovalOfDefaultValuesFroDateTimeFormat : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			this.Sql("update [Settings].[SettingValue] set [AllowedValues] = null where [Id] = 'DateTimeFormat' and [SettingGroupId] = 'GeneralSettings'", false, null);
		}
		
		public override void Down()
		{
		}

		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get
			{
				return "201611091242220_RemovalOfDefaultValuesFroDateTimeFormat";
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

		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(RemovalOfDefaultValuesFroDateTimeFormat));
    }
}
