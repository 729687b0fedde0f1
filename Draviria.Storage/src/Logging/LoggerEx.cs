
/*
 * Each read returns whatever Config.Instance.Logger currently holds; nothing is cached here.
 */
namespace Draviria.Storage.Logging
{
  public static class LoggerEx
  {
    public static ILogger Instance
    {
      get { return Config.Instance.Logger; }
    }
  }
}
