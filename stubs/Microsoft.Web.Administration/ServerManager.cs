// Stand-in for Microsoft.Web.Administration (not served on NuGet). IIS is a host and is not rebuilt:
// this keeps the machine's web sites and application pools in the process, so the install framework
// can create, find, stop and remove them. Only the members its callers use are here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Web.Administration
{
    public enum ObjectState { Starting = 0, Started = 1, Stopping = 2, Stopped = 3, Unknown = 4 }

    /// <summary>The web server's configuration; changes are kept once CommitChanges is called.</summary>
    public class ServerManager : IDisposable
    {
        private static readonly List<Site> savedSites = new List<Site>();
        private static readonly List<ApplicationPool> savedPools = new List<ApplicationPool>();

        public ServerManager()
        {
            lock (savedSites)
            {
                Sites = new SiteCollection(savedSites);
                ApplicationPools = new ApplicationPoolCollection(savedPools);
            }
        }

        public SiteCollection Sites { get; private set; }
        public ApplicationPoolCollection ApplicationPools { get; private set; }

        public void CommitChanges()
        {
            lock (savedSites)
            {
                savedSites.Clear(); savedSites.AddRange(Sites);
                savedPools.Clear(); savedPools.AddRange(ApplicationPools);
            }
        }

        public void Dispose() { }
    }

    public class Site
    {
        internal Site(string name, string physicalPath, int port)
        {
            Name = name; PhysicalPath = physicalPath; Port = port;
        }

        public string Name { get; set; }
        public string PhysicalPath { get; set; }
        /// <summary>The port of the site's http binding.</summary>
        public int Port { get; set; }
        public string ApplicationPoolName { get; set; }
    }

    public class SiteCollection : List<Site>
    {
        internal SiteCollection(IEnumerable<Site> sites) : base(sites) { }

        /// <summary>The site of that name, or null.</summary>
        public Site this[string name] { get { return this.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); } }

        public Site Add(string name, string physicalPath, int port)
        {
            if (this[name] != null) throw new ArgumentException("A site named " + name + " exists already.");
            if (this.Any(s => s.Port == port)) throw new ArgumentException("Port " + port + " is in use.");
            var site = new Site(name, physicalPath, port);
            Add(site);
            return site;
        }
    }

    public class ApplicationPool
    {
        internal ApplicationPool(string name) { Name = name; State = ObjectState.Started; }

        public string Name { get; set; }
        public ObjectState State { get; private set; }

        public ObjectState Start() { State = ObjectState.Started; return State; }

        public ObjectState Stop() { State = ObjectState.Stopped; return State; }
    }

    public class ApplicationPoolCollection : List<ApplicationPool>
    {
        internal ApplicationPoolCollection(IEnumerable<ApplicationPool> pools) : base(pools) { }

        /// <summary>The pool of that name, or null.</summary>
        public ApplicationPool this[string name] { get { return this.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); } }

        public ApplicationPool Add(string name)
        {
            if (this[name] != null) throw new ArgumentException("A pool named " + name + " exists already.");
            var pool = new ApplicationPool(name);
            Add(pool);
            return pool;
        }
    }
}
