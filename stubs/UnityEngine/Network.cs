// Stand-in for Unity's legacy UnityEngine.Network connection tester: the test never reaches a verdict.
namespace UnityEngine
{
    public enum ConnectionTesterStatus
    {
        Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4,
        LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7,
        NATpunchthroughAddressRestrictedCone = 8
    }

    public static class Network
    {
        public static ConnectionTesterStatus TestConnection() => ConnectionTesterStatus.Undetermined;
        public static ConnectionTesterStatus TestConnectionNAT() => ConnectionTesterStatus.Undetermined;
    }
}
