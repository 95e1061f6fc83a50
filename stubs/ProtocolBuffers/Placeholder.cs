// Stand-in for Google.ProtocolBuffers: the client only imports the namespace (the messages use
// protobuf-net), so it holds one placeholder type.
namespace Google.ProtocolBuffers
{
    public static class Placeholder
    {
    }
}
