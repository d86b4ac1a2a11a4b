// Stand-in for the client of the cloud team member cache builder (InteropTasks.TeamMemberTask), not
// served on NuGet. The builder is a cloud host that can't be had; awaiting it completes at once and
// builds nothing, so the cached directory membership stays as it was.
using System;
using System.Threading.Tasks;

namespace ALVORIA.MSGraphAPI.InteropTasks
{
    public class TeamMemberTask
    {
        public TeamMemberTask(Func<string, string, bool> inSettingsWriter, Func<object> inDebug)
        {
        }

        public Task AwaitCacheAsync()
        {
            return Task.FromResult(0);
        }
    }
}
