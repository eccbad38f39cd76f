// Stand-in for the Epic Online Services C# SDK's Epic.OnlineServices.Platform.AndroidInitializeOptionsInternal (native options struct, unused off Android).
namespace Epic.OnlineServices.Platform
{
    public struct AndroidInitializeOptionsInternal
    {
    }
}
