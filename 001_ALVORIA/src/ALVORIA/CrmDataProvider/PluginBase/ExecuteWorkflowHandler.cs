/*
 * Workflow counterpart of ExecuteHandler: it gets a typed workflow manager from the activity
 * context and logs the manager and handler types with the current depth. It refuses to run past
 * MaxDepthFilter. Failures other than InvalidWorkflowException are logged and wrapped in a new
 * InvalidWorkflowException.
 */
using System;
using System.Activities;
using Microsoft.Xrm.Sdk;

namespace ALVORIA.CrmDataProvider.PluginBase
{
	public abstract class ExecuteWorkflowHandler<TypedWorkflowManager> where TypedWorkflowManager : WorkflowManagement
	{
		public ExecuteWorkflowHandler(CodeActivityContext executionContext, string inProductName = "Plugin")
		{
			maxDepthFilter = int.MaxValue;
			try
			{
				var tracingService = executionContext?.GetExtension<ITracingService>();
				SetProductName(inProductName);
				pluginManager = ContextManagement.PluginManagementFactory<TypedWorkflowManager>(executionContext, ProductName, IsConfiguration);
				PluginManager.Information(dx.ars(-1282917469) + pluginManager?.GetType().FullName);
				PluginManager.Information(dx.ars(-1282917526) + GetType().FullName);
				PluginManager.Information(dx.ars(-1282917478), dx.ars(-1282917554) + PluginManager.Context.Depth + dx.ars(-1282917600) + MaxDepthFilter);
				// maxDepthFilter is readonly and set to int.MaxValue, so only an override of
				// MaxDepthFilter can make this throw.
				if (PluginManager.Context.Depth > MaxDepthFilter)
					throw new InvalidWorkflowException(dx.ars(-1282917769) + MaxDepthFilter);
			}
			catch (InvalidWorkflowException) { throw; }
			catch (Exception ex)
			{
				try
				{
					PluginManager.Error(dx.ars(-1282917825), ex);
				}
				catch { }
				throw new InvalidWorkflowException(dx.ars(-1282917478), ex);
			}
		}
		public virtual int MaxDepthFilter { get { return maxDepthFilter; } }
		public string ProductName { get { return productName; } }
		private void SetProductName(string value) { productName = value; }
		public string DebugEntityName { get { return debugEntityName; } set { debugEntityName = value; } }
		public TypedWorkflowManager PluginManager { get { return pluginManager; } }
		public abstract bool IsConfiguration { get; }
		public abstract void ExecuteWorkflow();
		readonly int maxDepthFilter;
		string productName, debugEntityName;
		TypedWorkflowManager pluginManager;
	}
}
