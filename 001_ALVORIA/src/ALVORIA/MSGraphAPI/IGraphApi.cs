using System.Collections.Generic;
using ALVORIA.CrmDataProvider;

namespace ALVORIA.MSGraphAPI
{
    /// <summary>
    /// What the licence check asks of the directory, answered either live (MsGraphAPI) or from the
    /// team member cache kept in CRM (MsGraphCache).
    /// </summary>
    public interface IGraphApi
    {
        UserCollection GetUsers();
        UserCollection GetUsers(List<string> inUserNames);
        SkuLicense SkuLicense { get; }
        List<User> GetTeamMembersInCrm(ManagedConnection inParsedConnection = null, bool inCreateUserOverview = false, IEnumerable<User> inTMCache = null);
        bool UserIsReadOnlyUsers(string inUpn);
    }
}
