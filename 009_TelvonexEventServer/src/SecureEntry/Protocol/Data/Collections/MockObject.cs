/*
 * Declares an empty class with no members, fields or behaviour.
 */
namespace Telvonex.EventServer.SecureEntry.Protocol.Data.Collections
{
    class MockObject { }
}
