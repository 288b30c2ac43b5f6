/*
 * Categories of installer failure read back from the installer log.
 */
namespace Telvonex.OptimizerService.ProcessUtil
{
	public enum InstallerErrorType
	{
		None,
		Unexpected,
		FileInUse
	}
}
