using ALVORIA.CrmDataProvider.Helper;

/// <summary>
/// The splash window the session shows while it connects: ShowStatus shows a status message, SetTitle names
/// the tool in the title.
/// </summary>
public class StartupSplash : DefaultSplashScreen
{
    public void ShowStatus(string message)
    {
        UpdateText(message);
    }

    public void SetTitle(string title)
    {
        Text = title;
    }
}
