namespace DalviLio.Archivio.MOP.OutlookAddin
{
  using System.Windows;

  /// <summary>
  /// The WPF Application inside Outlook's process, made by AddinModule.InitWpf; it is never Run,
  /// Outlook owns the message loop.
  /// </summary>
  public class App : Application
  {
    public App()
    {
      // The add-in's windows come and go while Outlook runs, so closing the last one must not
      // shut the Application down.
      ShutdownMode = ShutdownMode.OnExplicitShutdown;
    }
  }
}
