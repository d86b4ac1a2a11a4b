/*
 * Holds per-call REST settings: the forms-based flag, check-in, a retry count and a file-initiator
 * lookup string. EnsureRequest reads EnableFormsBased to set or clear the User-Agent header. When
 * it is passed null options, it falls back to SharePointConnection.RESTDefaultOptions.
 */
namespace NORVIRA {
public class RESTOptions {
private bool m_enableFormsBased;
public bool _enableFormsBased {
get {
return m_enableFormsBased;
}
set {
m_enableFormsBased = value;
}
}
/// <summary>
/// Alias of _enableFormsBased; both read and write the same field, m_enableFormsBased.
/// </summary>
public bool EnableFormsBased {
get {
return _enableFormsBased;
}
set {
_enableFormsBased = value;
}
}
private bool m_requiresCheckin;
public bool RequiresCheckin {
get {
return m_requiresCheckin;
}
set {
m_requiresCheckin = value;
}
}
public bool Overwrite {
get {
return m_requiresCheckin;
}
}
private int m_maxRetries;
public int MaxRetries {
get {
return m_maxRetries;
}
set {
m_maxRetries = value;
}
}
/// <summary>
/// Defaults are forms-based off, check-in off and three retries; FileInitiatorLookup stays null.
/// </summary>
public RESTOptions() {
EnableFormsBased = false;
m_requiresCheckin = false;
MaxRetries = 3;
}
/// <summary>
/// With the defaults this returns "_enableFormsBased=False, m_requiresCheckin=False,
/// m_maxRetries=3".
/// </summary>
public override string ToString() {
string r = string.Empty;
r += "_enableFormsBased=" + _enableFormsBased.ToString();
r += ", m_requiresCheckin=" + m_requiresCheckin.ToString();
r += ", m_maxRetries=" + MaxRetries;
return r;
}
private string m_FileInitiatorLookup;
public string FileInitiatorLookup {
get {
return m_FileInitiatorLookup;
}
set {
m_FileInitiatorLookup = value;
}
}
public bool VersioningEnabled {
get {
return m_requiresCheckin;
}
}
}
}
