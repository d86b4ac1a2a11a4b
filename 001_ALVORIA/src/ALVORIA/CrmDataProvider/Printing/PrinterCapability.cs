/*
 * Holds one printer setting: a name, a data type and a list of option items read from JSON, and
 * turns a user's chosen value into a ticket fragment or a JSON fragment. Supports decides whether
 * a value is acceptable. Boolean types accept any non-null value; other types need an item whose
 * DataValue matches. ToTicket and ToJson both call Supports and fall back to the default item, the
 * first one flagged IsDefault. ToTicket hands items to the ITicketProvider when one is set and
 * otherwise builds the string itself. Supports, ToTicket and ToJson share one debugger pattern:
 * start member debugging, log, record the return text, and stop in finally. Exceptions are logged
 * and then rethrown when Debugger.ThrowOnException is set, or turned into false or null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Script.Serialization;
using ALVORIA.CrmDataProvider;
using ALVORIA.CrmDataProvider.PerfectCoding;
using ALVORIA.CrmDataProvider.Printing.GoogleCloud;

namespace ALVORIA.CrmDataProvider.Printing
{
	public class PrinterCapability
	{
		private string selectionType;

		private string displayName;

		private string dataType;

		private ITicketProvider ticketProvider;

		private Type reflectedType;

		private string displayProperty;

		private string targetPropertyName;

		private Type sourceClass;

		/// <summary>
		/// Option items read from the "options" key. Their order matters, because DefaultItem,
		/// Supports, ToTicket and GetCapabilityItemByValue all take the first match.
		/// </summary>
		[JsonProperty("options", Required = Required.Default)]
		public List<CapabilityItem> capabilitValues = new List<CapabilityItem>();

		[JsonProperty("psf:SelectionType", Required = Required.Default)]
		public string SelectionType
		{
			get
			{
				return selectionType;
			}
			set
			{
				selectionType = value;
			}
		}

		[JsonProperty("name", Required = Required.Default)]
		public string Name { get; set; }

		[JsonProperty("psk:DisplayName", Required = Required.Default)]
		public string DisplayName
		{
			get
			{
				// The raw value set from JSON stays in the field; the conversion with
				// DecodeFromUtf8AsUnicode runs again on every read.
				return displayName.DecodeFromUtf8AsUnicode();
			}
			set
			{
				displayName = value;
			}
		}

		[JsonProperty("type", Required = Required.Default)]
		public string DataType
		{
			get
			{
				return dataType;
			}
			set
			{
				dataType = value;
			}
		}

		public ITicketProvider TicketProvider
		{
			get
			{
				return ticketProvider;
			}
			set
			{
				ticketProvider = value;
			}
		}

		/// <summary>
		/// Null when no item is flagged default, which includes an empty option list.
		/// </summary>
		public string DefaultValue
		{
			get
			{
				CapabilityItem defaultItem = DefaultItem;
				if (defaultItem != null)
				{
					return defaultItem.DataValue;
				}
				return null;
			}
		}

		/// <summary>
		/// Scans in list order and stops at the first IsDefault item, so if several items are
		/// flagged, the later ones are never used.
		/// </summary>
		public CapabilityItem DefaultItem
		{
			get
			{
				foreach (CapabilityItem capabilityItem in capabilitValues)
				{
					if (capabilityItem.IsDefault)
					{
						return capabilityItem;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// ScriptIgnore keeps this Type out of JavaScriptSerializer output; it has no effect on the
		/// Newtonsoft attributes used above.
		/// </summary>
		[ScriptIgnore]
		public Type ReflectedType
		{
			get
			{
				return reflectedType;
			}
			set
			{
				reflectedType = value;
			}
		}

		public string DisplayProperty
		{
			get
			{
				return displayProperty;
			}
			set
			{
				displayProperty = value;
			}
		}

		public string TargetPropertyName
		{
			get
			{
				return targetPropertyName;
			}
			set
			{
				targetPropertyName = value;
			}
		}

		[ScriptIgnore]
		public Type SourceClas
		{
			get
			{
				return sourceClass;
			}
			set
			{
				sourceClass = value;
			}
		}

		/// <summary>
		/// Null input gives false. For "boolean" and "xsd:boolean" any non-null value gives true,
		/// e.g. "abc". For other types the result is true only when some item's DataValue equals
		/// settingsName under ordinal string equality.
		/// </summary>
		[MethodName("Supports")]
		public bool Supports(string settingsName)
		{
			bool supported;
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = Debugger.UserDebugger.StartMemberDebugging("Supports", null);
			}
			// Filled only while debugging is active and handed to StopMemberDebugging in finally,
			// which also runs on the early returns inside try.
			string returnDebugText = string.Empty;
			object returnValue = null;
			try
			{
				if (settingsName != null)
				{
					if (DataType == "boolean" || DataType == "xsd:boolean")
					{
						if (Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Setting data type is " + DataType + " and setiing to test is " + settingsName + ", returning always true...");
						}
						returnValue = true;
						if (Debugger.DebuggingIsActive)
						{
							if (debugger != null)
							{
								if (returnValue != null)
								{
									returnDebugText = "Returning " + returnValue;
								}
								else
								{
									returnDebugText = "Returning NULL";
								}
							}
						}
						return (bool)returnValue;
					}
					else
					{
						// For non-boolean types the first item with an equal DataValue ends the
						// search with true; an empty list always falls through to false.
						foreach (CapabilityItem capabilityItem in capabilitValues)
						{
							if (capabilityItem.DataValue != settingsName)
							{
								continue;
							}
							if (Debugger.DebuggingIsActive && debugger != null)
							{
								debugger.Information(string.Concat(new string[] { "Setting data type is ", DataType, " and setiing to test is ", capabilityItem.DisplayValue, " and setiing to test is ", capabilityItem.DataValue, ", returning always true..." }));
							}
							returnValue = true;
							if (Debugger.DebuggingIsActive && debugger != null)
							{
								if (returnValue != null)
								{
									returnDebugText = string.Concat("Returning ", returnValue);
								}
								else
								{
									returnDebugText = "Returning NULL";
								}
							}
							return (bool)returnValue;
						}
					}
					if (Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.Information(string.Concat(new string[] { "Comparing setting with data type ", DataType, " and setiing to test is ", settingsName, ", returning always true..." }));
					}
					// Reached only when no item's DataValue matched settingsName.
					returnValue = false;
					if (Debugger.DebuggingIsActive)
					{
						if (debugger != null)
						{
							if (returnValue != null)
							{
								returnDebugText = "Returning " + returnValue;
							}
							else
							{
								returnDebugText = "Returning NULL";
							}
						}
					}
					return (bool)returnValue;
				}
				else
				{
					if (Debugger.DebuggingIsActive && debugger != null)
					{
						debugger.Information("The setting to check is null, returning false");
					}
					returnValue = false;
					if (Debugger.DebuggingIsActive)
					{
						if (debugger != null)
						{
							if (returnValue != null)
							{
								returnDebugText = "Returning " + returnValue;
							}
							else
							{
								returnDebugText = "Returning NULL";
							}
						}
					}
					return (bool)returnValue;
				}
			}
			catch (Exception exception)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(exception);
					for (Exception i = exception.InnerException; i != null; i = i.InnerException)
					{
						debugger.InnerError(i);
					}
					debugger.LastException = exception;
				}
				// With ThrowOnException set, the original exception propagates with its stack;
				// otherwise it is swallowed and false is returned.
				if (Debugger.ThrowOnException)
				{
					throw;
				}
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null)
					{
						if (returnValue != null)
						{
							returnDebugText = "Returning " + returnValue;
						}
						else
						{
							returnDebugText = "Returning NULL";
						}
					}
				}
				// The only assignment of supported; every path without an exception returns from
				// inside try.
				supported = false;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.StopMemberDebugging(returnDebugText);
				}
			}
			return supported;
		}

		/// <summary>
		/// The attribute and the debugger both label this method "ToJson". An empty preference
		/// yields the default item's ticket from the provider, or null when there is no default
		/// item. With a default item but no provider, execution falls through, and the non-empty
		/// check further down leaves ticket null.
		/// </summary>
		[MethodName("ToJson")]
		public string ToTicket(string inUserPreference)
		{
			string result;
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = Debugger.UserDebugger.StartMemberDebugging("ToJson", null);
			}
			string returnDebugText = string.Empty;
			object returnValue = null;
			try
			{
				string ticket = null;
				if (string.IsNullOrEmpty(inUserPreference))
				{
					if (DefaultItem == null)
					{
						return null;
					}
					else if (TicketProvider != null)
					{
						return TicketProvider.ToTicket(DefaultItem.LinkedCDDOption);
					}
				}
				// An unsupported preference is replaced by the default item's ticket when both a
				// default item and a provider exist.
				if (!Supports(inUserPreference))
				{
					if (DefaultItem == null)
					{
						return null;
					}
					else if (TicketProvider != null)
					{
						return TicketProvider.ToTicket(DefaultItem.LinkedCDDOption);
					}
				}
				// A preference equal to DefaultValue skips this block, so ticket stays null and
				// null is returned.
				if (!string.IsNullOrEmpty(inUserPreference) && inUserPreference != DefaultValue)
				{
					if (capabilitValues.Count > 0)
					{
						// Takes the first item whose DataValue equals the preference and passes
						// its LinkedCDDOption to the provider.
						CapabilityItem capabilityItem = Enumerable.FirstOrDefault<CapabilityItem>(capabilitValues, (CapabilityItem a) => a.DataValue == inUserPreference);
						if (capabilityItem != null && TicketProvider != null)
						{
							ticket = TicketProvider.ToTicket(capabilityItem.LinkedCDDOption);
						}
					}
					// Built when there is no provider, no matching item, or the provider returned
					// a blank string. For example, Name "color", DataType "option" and preference
					// "COLOR" give "color":{"name":"COLOR"}. Name "duplex", DataType "boolean" and
					// preference "true" give "duplex":{"name":"duplex","value":"true"}. Any other
					// type, including "xsd:boolean", leaves ticket null.
					if (string.IsNullOrWhiteSpace(ticket))
					{
						if (string.IsNullOrWhiteSpace(ticket))
						{
							if (DataType == "option")
							{
								ticket = string.Concat(new string[] { "\"", Name, "\":{\"name\":\"", inUserPreference, "\"}" });
							}
							else if (DataType == "boolean")
							{
								ticket = string.Concat(new string[] { "\"", Name, "\":{\"name\":\"", Name, "\",\"value\":\"", inUserPreference, "\"}" });
							}
						}
						if (Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Returning " + ticket);
						}
					}
				}
				returnValue = ticket;
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null)
					{
						if (returnValue != null)
						{
							returnDebugText = "Returning " + returnValue;
						}
						else
						{
							returnDebugText = "Returning NULL";
						}
					}
				}
				result = (string)returnValue;
			}
			catch (Exception exception)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(exception);
					for (Exception i = exception.InnerException; i != null; i = i.InnerException)
					{
						debugger.InnerError(i);
					}
					debugger.LastException = exception;
				}
				if (Debugger.ThrowOnException)
				{
					throw;
				}
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null)
					{
						if (returnValue != null)
						{
							returnDebugText = "Returning " + returnValue;
						}
						else
						{
							returnDebugText = "Returning NULL";
						}
					}
				}
				// When the exception is swallowed, the caller receives null rather than a partial
				// ticket.
				result = null;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.StopMemberDebugging(returnDebugText);
				}
			}
			return result;
		}

		/// <summary>
		/// Unlike ToTicket, this method replaces an empty or unsupported preference with
		/// DefaultValue first. A result equal to DefaultValue produces no output, so empty,
		/// unsupported and default preferences all return null.
		/// </summary>
		[MethodName("ToJson")]
		public string ToJson(string inUserPreference)
		{
			string result;
			IDebugger debugger = null;
			if (Debugger.DebuggingIsActive)
			{
				debugger = Debugger.UserDebugger.StartMemberDebugging("ToJson", null);
			}
			string returnDebugText = string.Empty;
			object returnValue = null;
			try
			{
				string json = null;
				if (string.IsNullOrEmpty(inUserPreference))
				{
					inUserPreference = DefaultValue;
				}
				// When DefaultValue is null, Supports(null) is false and the preference is set to
				// null again, which leads to a null result.
				if (!Supports(inUserPreference))
				{
					inUserPreference = DefaultValue;
				}
				if (!string.IsNullOrEmpty(inUserPreference) && inUserPreference != DefaultValue)
				{
					if (DataType == "option")
					{
						json = string.Concat(new string[] { "\"", Name, "\":{\"name\":\"", inUserPreference, "\"}" });
						if (Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Returning " + json);
						}
					}
					else if (DataType == "boolean")
					{
						// The boolean form has no "name" member: Name "duplex" and preference
						// "false" give "duplex":{"value":"false"}. This differs from the form
						// ToTicket builds.
						json = string.Concat(new string[] { "\"", Name, "\":{\"value\":\"", inUserPreference, "\"}" });
						if (Debugger.DebuggingIsActive && debugger != null)
						{
							debugger.Information("Returning " + json);
						}
					}
				}
				returnValue = json;
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null)
					{
						if (returnValue != null)
						{
							returnDebugText = "Returning " + returnValue;
						}
						else
						{
							returnDebugText = "Returning NULL";
						}
					}
				}
				result = (string)returnValue;
			}
			catch (Exception exception)
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.Error(exception);
					for (Exception i = exception.InnerException; i != null; i = i.InnerException)
					{
						debugger.InnerError(i);
					}
					debugger.LastException = exception;
				}
				if (Debugger.ThrowOnException)
				{
					throw;
				}
				if (Debugger.DebuggingIsActive)
				{
					if (debugger != null)
					{
						if (returnValue != null)
						{
							returnDebugText = "Returning " + returnValue;
						}
						else
						{
							returnDebugText = "Returning NULL";
						}
					}
				}
				result = null;
			}
			finally
			{
				if (Debugger.DebuggingIsActive && debugger != null)
				{
					debugger.StopMemberDebugging(returnDebugText);
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the list field itself, so changes made through the result change this
		/// capability's items.
		/// </summary>
		public List<CapabilityItem> ToDataSource()
		{
			return capabilitValues;
		}

		/// <summary>
		/// For boolean types every call builds a new item from inValue, passing inValue twice and
		/// false, and that item is not added to the list. Other types return the first item whose
		/// DataValue equals inValue, or null when none does.
		/// </summary>
		public CapabilityItem GetCapabilityItemByValue(string inValue)
		{
			if (DataType == "boolean" || DataType == "xsd:boolean")
			{
				return new CapabilityItem(inValue, inValue, false);
			}
			foreach (CapabilityItem capabilityItem in capabilitValues)
			{
				if (capabilityItem.DataValue != inValue)
				{
					continue;
				}
				return capabilityItem;
			}
			return null;
		}
	}
}
