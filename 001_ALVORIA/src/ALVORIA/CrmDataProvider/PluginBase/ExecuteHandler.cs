/*
 * Base for plugin handlers: the constructor records the product name and gets a typed manager from
 * ContextManagement for the given service. The IServiceProvider constructor also logs the manager
 * and handler types and compares the execution depth with MaxDepthFilter. It turns any other
 * failure into an InvalidPluginExecutionException, while the IOrganizationService constructor does
 * none of this. Derived classes supply IsConfiguration and ExecutePlugin.
 */
using System;
using Microsoft.Xrm.Sdk;
using OrganizationServiceImplementation = System.IServiceProvider;

namespace ALVORIA.CrmDataProvider.PluginBase
{
	public abstract class ExecuteHandler<TypedPluginManager> where TypedPluginManager : PluginManagement
	{
		/// <summary>
		/// This overload only creates the manager, with no logging and no depth check.
		/// </summary>
		public ExecuteHandler(IOrganizationService serviceProvider, string inProductName = "Plugin")
		{
			SetProductName(inProductName);
			// IsConfiguration is abstract and is read here during base construction, so an
			// override must not depend on fields set in a derived constructor body.
			pluginManager = ContextManagement.PluginManagementFactory<TypedPluginManager>(serviceProvider, ProductName, IsConfiguration);
		}

		public ExecuteHandler(OrganizationServiceImplementation serviceProvider, string inProductName = "Plugin")
		{
			maxDepthFilter = int.MaxValue;
			try
			{
				var tracingservice = (ITracingService)serviceProvider.GetService(typeof(ITracingService));
				SetProductName(inProductName);
				pluginManager = ContextManagement.PluginManagementFactory<TypedPluginManager>(serviceProvider, ProductName, IsConfiguration);
				PluginManager.Information(dx.ars(-1282923338) + pluginManager?.GetType().FullName);
				PluginManager.Information(dx.ars(-1282917526) + GetType().FullName);
				PluginManager.Information(dx.ars(-1282917515), dx.ars(-1282917554) + PluginManager.Context.Depth + dx.ars(-1282917600) + MaxDepthFilter);
				// With the default int.MaxValue this check cannot trip. Only a derived override of
				// MaxDepthFilter can lower the limit, because SetMaxDepthFilter can be called only
				// after this constructor returns.
				if (PluginManager.Context.Depth > MaxDepthFilter)
					throw new InvalidPluginExecutionException(dx.ars(-1282917571) + MaxDepthFilter);
			}
			catch (InvalidPluginExecutionException) { throw; }
			catch (Exception ex)
			{
				try
				{
					PluginManager.Error(dx.ars(-1282917379), ex);
				}
				catch { }
				throw new InvalidPluginExecutionException(dx.ars(-1282917515), ex);
			}
		}
		public virtual int MaxDepthFilter { get { return maxDepthFilter; } }
		internal virtual void SetMaxDepthFilter(int value) { maxDepthFilter = value; }
		public string ProductName { get { return productName; } }
		private void SetProductName(string value) { productName = value; }
		public string DebugEntityName { get { return debugEntityName; } set { debugEntityName = value; } }
		public TypedPluginManager PluginManager { get { return pluginManager; } }
		public abstract bool IsConfiguration { get; }
		public abstract void ExecutePlugin();
		int maxDepthFilter = int.MaxValue;
		string productName, debugEntityName;
		TypedPluginManager pluginManager;
	}
}
