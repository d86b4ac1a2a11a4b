/*
 * A plain bag of public settings fields with no logic of its own. Callers fill the fields
 * directly, and any field left unset keeps its default.
 */
using System;
using System.Collections.Generic;
namespace NORVIRA {
public class PersitantInitParameters {
public string inSharePointUser;
public string inSharePointPassword;
public string inSharePointDomain;
public Uri inSharepointServerContainingURL;
/// <summary>
/// Nullable, so "no GUID given" (null) stays distinct from Guid.Empty.
/// </summary>
public Guid? inGuid;
public string inServerNameWithSites;
public string inRelativeUrl;
public string inFilename;
public string inHomeRealmAdfs;
public string inAuthAdfs;
public List<string> inRelyingPartyTrustIdentifiersCrm;
public List<string> inRelyingPartyTrustIdentifiersSP;
public string inAlternativeSPConfiguration;
/// <summary>
/// Starts as an empty string rather than null, so reading it without assigning it first yields "".
/// </summary>
public string inURLExceptionList = string.Empty;
public string inExternalContextUrl;
public bool inDisableContextApi;
/// <summary>
/// This field and inPreloadLists start true, so callers must set them to false explicitly; every
/// other bool here starts false.
/// </summary>
public bool inCreateDocumentLocation = true;
public bool inPreloadLists = true;
public bool inEnableFormsAuthentication;
public bool inAdalEnabled;
public string inAdalConnection;
}
}
