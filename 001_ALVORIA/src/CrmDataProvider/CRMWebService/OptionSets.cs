namespace CrmDataProvider.CRMWebService
{
	// State codes read by SLA.StateCode and alvoria_belmetix_scheduler.statecode.

	[System.Runtime.Serialization.DataContractAttribute()]
	public enum SLAState : int
	{
		[System.Runtime.Serialization.EnumMemberAttribute()]
		Draft = 0,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Active = 1,
	}

	[System.Runtime.Serialization.DataContractAttribute()]
	public enum alvoria_belmetix_schedulerState : int
	{
		[System.Runtime.Serialization.EnumMemberAttribute()]
		Active = 0,

		[System.Runtime.Serialization.EnumMemberAttribute()]
		Inactive = 1,
	}
}
