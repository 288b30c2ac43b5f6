/*
 * States used while adding a discovered door controller to the system.
 */
namespace CameraAssistantExtension.SecureEntry
{
   internal enum DoorControllerAddStates
   {
      Discovered,
      Adding,
      Added,
   }
}
