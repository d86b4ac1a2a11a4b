using System.Windows.Forms;

/// <summary>
/// The main form of the configuration tool, with the members its callers use: it keeps the
/// arguments it was started with and the CRM profile it works on for the session to connect with.
/// </summary>
public class ConfigurationForm : Form
{
    /// <summary>The first argument when the install framework launches the form.</summary>
    private const string LaunchedWithArguments = "CommandLineArguments";

    private static string[] startupArguments = new string[0];

    private static string activeProfileName;

    public ConfigurationForm(string[] args)
    {
        startupArguments = args ?? new string[0];
        Text = "Configuration";
    }

    /// <summary>
    /// True when the form was launched by the install framework, which connects with the active
    /// profile and without dialogs.
    /// </summary>
    public static bool my()
    {
        return startupArguments.Length > 0 && startupArguments[0] == LaunchedWithArguments;
    }

    /// <summary>The profile the tool works on, or null for the default connection.</summary>
    public static string GetActiveProfileName()
    {
        return activeProfileName;
    }

    public static string[] GetStartupArguments()
    {
        return startupArguments;
    }
}
