using ALVORIA.CrmDataProvider.Helper;

/// <summary>
/// The splash window the session shows while it connects: fy shows a status message, fz names
/// the tool in the title.
/// </summary>
public class StartupSplash : DefaultSplashScreen
{
    public void fy(string message)
    {
        UpdateText(message);
    }

    public void fz(string title)
    {
        Text = title;
    }
}
