/*
 * Status codes carried in an envelope's code field, plus a check that counts a missing code as
 * success.
 */
namespace Telvonex.EventServer.SecureEntry.Protocol.Data
{
    internal class MessageCodes
    {
        public static string Success => "success";

        public static string MessageTooLarge => "tooLarge";

        public static string Unavailable => "unavailable";

        public static string InvalidData => "invalidData";

        public static string InvalidJson => "invalidJson";

        public static string UnknownMsgType => "unknownMsgType";

        public static bool IsSuccess(string? code)
        {
            // Envelopes built with the three-argument constructor have an empty Code, so this
            // branch counts them as successful.
            if (string.IsNullOrEmpty(code))
                return true;

            if (code == Success)
                return true;

            return false;
        }
    }
}
