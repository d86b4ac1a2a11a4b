/*
 * Exposes the display texts of a connection selector and its web-service and SQL Server panels as
 * one set of string properties, so callers can relabel all three controls through a single object.
 * It keeps no text of its own: every setter writes straight into a Label property of one of the
 * three controls handed to its constructor, and every getter reads that property back. A value
 * read here is therefore whatever the control currently holds, including changes made to the
 * control directly.
 */
namespace ALVORIA.CrmDataProvider.UserControls
{
	public class ConnectionSelectorLanguage
	{
		/// <summary>
		/// The three control references are null until the constructor runs and are never
		/// reassigned afterwards.
		/// </summary>
		private WebServiceSelect	webSS	=	null;
		private SqlServerSelect		sqlSS	=	null;
		private ConnectionSelector	cs		=	null;

		#region constructors

		/// <summary>
		/// Internal, so only code in the same assembly can build one. The arguments are stored
		/// unchecked; passing null makes every property of the matching group throw a
		/// NullReferenceException on first use.
		/// </summary>
		internal ConnectionSelectorLanguage(WebServiceSelect inWss, SqlServerSelect inSss, ConnectionSelector inCs)
		{
			this.webSS	=	inWss;
			this.sqlSS	=	inSss;
			this.cs		=	inCs;
		}

		#endregion

		#region Web Service language definitions

		/// <summary>
		/// Each property in this group forwards to the web-service panel held in webSS. For
		/// example, setting WebServiceLabelPassword to "Passwort" sets webSS.LabelPassword, and
		/// reading it returns that control's value.
		/// </summary>
		public string WebServiceLabelButtonRunTest
		{
			set {this.webSS.LabelButtonRunTest = value;}
			get {return this.webSS.LabelButtonRunTest;}
		}

		public string WebServiceLabelCertificate
		{
			set {this.webSS.LabelCertificate = value;}
			get {return this.webSS.LabelCertificate;}
		}

		public string WebServiceLabelDomain
		{
			set {this.webSS.LabelDomain = value;}
			get {return this.webSS.LabelDomain;}
		}

		public string WebServiceLabelHttpsDescription
		{
			set {this.webSS.LabelHttpsDescription = value;}
			get {return this.webSS.LabelHttpsDescription;}
		}

		public string WebServiceLabelOptionIntegratedSecurity
		{
			set {this.webSS.LabelOptionIntegratedSecurity = value;}
			get {return this.webSS.LabelOptionIntegratedSecurity;}
		}

		public string WebServiceLabelOptionSupplyUser
		{
			set {this.webSS.LabelOptionSupplyUser = value;}
			get {return this.webSS.LabelOptionSupplyUser;}
		}

		public string WebServiceLabelPassword
		{
			set {this.webSS.LabelPassword = value;}
			get {return this.webSS.LabelPassword;}
		}

		public string WebServiceLabelSectionConnectionTest
		{
			set {this.webSS.LabelSectionConnectionTest = value;}
			get {return this.webSS.LabelSectionConnectionTest;}
		}

		public string WebServiceLabelSectionWebServer
		{
			set {this.webSS.LabelSectionWebServer = value;}
			get {return this.webSS.LabelSectionWebServer;}
		}

		public string WebServiceLabelSectionWebServiceUser
		{
			set {this.webSS.LabelSectionWebServiceUser = value;}
			get {return this.webSS.LabelSectionWebServiceUser;}
		}

		public string WebServiceLabelServerName
		{
			set {this.webSS.LabelServerName = value;}
			get {return this.webSS.LabelServerName;}
		}

		public string WebServiceLabelUsername
		{
			set {this.webSS.LabelUsername = value;}
			get {return this.webSS.LabelUsername;}
		}

		#endregion

		#region SQL server labels

		/// <summary>
		/// Each property in this group forwards to the SQL Server panel held in sqlSS, using the
		/// same get and set pattern.
		/// </summary>
		public string SqlServerLabelButtonRunTest
		{
			set {this.sqlSS.LabelButtonRunTest = value;}
			get {return this.sqlSS.LabelButtonRunTest;}
		}

		/// <summary>
		/// Only the SQL group offers catalog and server selection labels. The web-service group has
		/// a server-name label instead.
		/// </summary>
		public string SqlServerLabelCatalogSelect
		{
			set {this.sqlSS.LabelCatalogSelect = value;}
			get {return this.sqlSS.LabelCatalogSelect;}
		}

		public string SqlServerLabelDomain
		{
			set {this.sqlSS.LabelDomain = value;}
			get {return this.sqlSS.LabelDomain;}
		}

		public string SqlServerLabelOptionIntegratedSecurity
		{
			set {this.sqlSS.LabelOptionIntegratedSecurity = value;}
			get {return this.sqlSS.LabelOptionIntegratedSecurity;}
		}

		public string SqlServerLabelOptionSupplyUser
		{
			set {this.sqlSS.LabelOptionSupplyUser = value;}
			get {return this.sqlSS.LabelOptionSupplyUser;}
		}

		public string SqlServerLabelPassword
		{
			set {this.sqlSS.LabelPassword = value;}
			get {return this.sqlSS.LabelPassword;}
		}

		public string SqlServerLabelSectionConnectionTest
		{
			set {this.sqlSS.LabelSectionConnectionTest = value;}
			get {return this.sqlSS.LabelSectionConnectionTest;}
		}

		public string SqlServerLabelSectionSqlServer
		{
			set {this.sqlSS.LabelSectionSqlServer = value;}
			get {return this.sqlSS.LabelSectionSqlServer;}
		}

		public string SqlServerLabelSectionSqlUser
		{
			set {this.sqlSS.LabelSectionSqlUser = value;}
			get {return this.sqlSS.LabelSectionSqlUser;}
		}

		public string SqlServerLabelServerSelect
		{
			set {this.sqlSS.LabelServerSelect = value;}
			get {return this.sqlSS.LabelServerSelect;}
		}

		public string SqlServerLabelUsername
		{
			set {this.sqlSS.LabelUsername = value;}
			get {return this.sqlSS.LabelUsername;}
		}

		#endregion

		#region Connection selector labels

		/// <summary>
		/// These properties forward to the ConnectionSelector itself, which covers the header and
		/// the two option texts.
		/// </summary>
		public string SelectorLabelHeader
		{
			set {this.cs.LabelHeader = value;}
			get {return this.cs.LabelHeader;}
		}

		public string SelectorLabelOptionSQL
		{
			set {this.cs.LabelOptionSQL = value;}
			get {return this.cs.LabelOptionSQL;}
		}

		public string SelectorLabelOptionWebService
		{
			set {this.cs.LabelOptionWebService = value;}
			get {return this.cs.LabelOptionWebService;}
		}

		#endregion

	}
}
