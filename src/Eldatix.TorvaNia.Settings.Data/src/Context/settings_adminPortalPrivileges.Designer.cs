namespace Eldatix.TorvaNia.Settings.Data.Context
{
	 
	using System;
	using System.CodeDom.Compiler;
	using System.Collections.Generic;
	using System.Data.Entity.Migrations;
	using System.Data.Entity.Migrations.Builders;
	using System.Data.Entity.Migrations.Infrastructure;
	using System.Data.Entity.Migrations.Model;
	using global::System.Resources;
	 
	[GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
	public sealed class settings_adminPortalPrivileges : DbMigration, IMigrationMetadata
	{
		public override void Up()
		{
			this.CreateTable(
				"Settings.AdminPortalPrivileges",
				c => new {
						InternalId = c.Int(nullable: false, identity: true),
						CustomerId = c.Int(nullable: false),
						IsDeleted = c.Boolean(nullable: false),
						CanListTenants = c.Boolean(nullable: false),
						CanListAccounts = c.Boolean(nullable: false),
						CanEditAccounts = c.Boolean(nullable: false),
						CanCreateAccounts = c.Boolean(nullable: false),
						CanDeleteAccounts = c.Boolean(nullable: false),
						CanAssignRolesToAccount = c.Boolean(nullable: false),
						AccountName = c.String(nullable: false, maxLength: 100),
						Order = c.Int(nullable: false),
						CustomerName = c.String(nullable: false, maxLength: 150),
						CustomerServiceSearchTypeInternalId = c.Int(nullable: false),
						IsStoredProcedure = c.Boolean(nullable: false),
						DataSourceInternalId = c.Int(nullable: false),
						ServiceQuery = c.String(nullable: false, maxLength: 50),
						CreatedOn = c.DateTimeOffset(nullable: false, precision: 7),
						CreatedBy = c.String(nullable: false, maxLength: 50),
						LastModified = c.DateTimeOffset(nullable: false, precision: 7),
					},
				annotations: new Dictionary<string, object> {
					{
						"DynamicFilter_AdminPortalPrivileges_CustomerId",
						"EntityFramework.DynamicFilters.DynamicFilterDefinition"
					},
					{
						"DynamicFilter_AdminPortalPrivileges_IsDeleted",
						"EntityFramework.DynamicFilters.DynamicFilterDefinition"
					},
				})
				.PrimaryKey(t => t.InternalId);
		}
		
		public override void Down()
		{
			this.DropTable("Settings.AdminPortalPrivileges", new Dictionary<string, object> {
				{
					"DynamicFilter_AdminPortalPrivileges_CustomerId",
					"EntityFramework.DynamicFilters.DynamicFilterDefinition"
				},
				{
					"DynamicFilter_AdminPortalPrivileges_IsDeleted",
					"EntityFramework.DynamicFilters.DynamicFilterDefinition"
				},
			});
		}

		string global::System.Data.Entity.Migrations.Infrastructure.IMigrationMetadata.Id
		{
			get
			{
				return "201803161137271_settings_adminPortalPrivileges";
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

		private readonly ResourceManager Resources = new global::System.Resources.ResourceManager(typeof(settings_adminPortalPrivileges));
	}
}
