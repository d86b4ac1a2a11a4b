namespace ALVORIA.CrmDataProvider.MetaData
{
	/// <summary>
	/// CRM entity and field names, and ids, that the privilege and role checks use.
	/// </summary>
	internal static class CRMDBConstants
	{
		/// <summary>Role template id of the System Administrator role.</summary>
		internal const string DefaultRoleSystemsAdministrator = "627090ff-40a3-4053-8790-584edc5be201";

		internal static class RoleEntity
		{
			internal const string EntityName = "role";
			internal const string FieldName = "name";
			internal const string FieldRoleID = "roleid";
		}

		internal static class VELTEVIKUserEntity
		{
			internal const string EntityName = "systemuser";
		}

		internal static class VELTEVIKConfigurationEntity
		{
			internal const string EntityName = "configurationentity";
		}
	}
}
