namespace ALVORIA.CrmDataProvider.MetaData
{
	public partial class MetaDataCollectionRU12
	{
		/// <summary>
		/// Where the metadata ids of this collection come from: the connection it reads through.
		/// </summary>
		internal string IdSource
		{
			get { return this.crmConnection == null ? "<none>" : this.crmConnection.ToString(); }
		}
	}
}
