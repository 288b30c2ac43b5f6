/*
 * Carries the FQIDs of the view item instance and window whose toolbar button was clicked.
 */
using VideoOS.Platform;

namespace CameraAssistantExtension.WebView
{
	public class MessageData
	{
		public FQID ViewItemInstanceFQID { get; set; }

		public FQID WindowFQID { get; set; }
	}
}
