/*
 * Plain data holder with settable properties describing one package, with no logic.
 */
namespace Telvonex.OptimizerCommon.Vapix.PackageManagement
{
  public class PackageInfo
  {
    public string Id { get; set; }
    public string VersionName { get; set; }
    public int Generation { get; set; }
    public State State { get; set; }
    public string MainPage { get; set; }
  }
}
