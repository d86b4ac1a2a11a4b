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

    /// <summary>
    /// The organisation the install framework launched the form for (the argument after the
    /// marker), which the session connects to; null otherwise.
    /// </summary>
    public static string GetActiveProfileName()
    {
        return my() && startupArguments.Length > 1 ? startupArguments[1] : null;
    }

    public static string[] GetStartupArguments()
    {
        return startupArguments;
    }
}
