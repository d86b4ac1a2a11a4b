using System;

namespace ALVORIA.CrmDataProvider.WebService
{
	/// <summary>
	/// Holds the business unit, organization and user ids of the signed-in identity.
	/// </summary>
	[Serializable]
	public class ALVORIAWhoAmIResponse
	{
		#region Declarations and Variables

		private Guid businessUnitId;
		private Guid organizationId;
		private Guid userId;

		#endregion

		#region Constructors/Finalizers

		/*==================================================
		/* METHOD: public ALVORIAWhoAmIResponse(...)
		/*
		/* DESCRIPTION: Holds context "who am i" information
		/*				for a user in the Microsoft Dynamics CRM
		/*				server
		/*
		==================================================*/

		/// <summary>
		/// Explicit constructor, when access user scope is required
		/// </summary>
		public ALVORIAWhoAmIResponse(Guid inBusinessUnitId, Guid inOrganizationId, Guid inUserId)
		{
			this.SetBusinessUnitId(inBusinessUnitId);
			this.SetOrganizationId(inOrganizationId);
			this.SetUserId(inUserId);
		}


		/// <summary>
		/// Default constructor, when higher scope (organization, parent/child...) is required
		/// </summary>
		public ALVORIAWhoAmIResponse(Microsoft.Crm.Sdk.Messages.WhoAmIResponse inWAIR)
		{
			this.SetBusinessUnitId(inWAIR.BusinessUnitId);
			this.SetOrganizationId(inWAIR.OrganizationId);
			this.SetUserId(inWAIR.UserId);
		}

		#endregion

		#region Public Properties and Accessors

		public Guid BusinessUnitId
		{
			get
			{
				return businessUnitId;
			}
		}

		private void SetBusinessUnitId(Guid value)
		{
			businessUnitId = value;
		}

		public Guid OrganizationId
		{
			get
			{
				return organizationId;
			}
		}

		private void SetOrganizationId(Guid value)
		{
			organizationId = value;
		}

		public Guid UserId
		{
			get
			{
				return userId;
			}
		}

		private void SetUserId(Guid value)
		{
			userId = value;
		}


		#endregion

		#region Public Functions

		/// <summary>
		/// Replaces only the user id; the business unit and organization keep the values from
		/// construction.
		/// </summary>
		public void OverrideUserId(Guid inNewUserId)
		{
			this.SetUserId(inNewUserId);
		}

		#endregion

	}
}
