// Stand-in for Unity 5.3's matchmaker types in UnityEngine.Networking.Match (written from the game's calls).
using System.Collections.Generic;

namespace UnityEngine.Networking.Match
{
    public class MatchDesc
    {
        public string name;
        public int maxSize;
        public int currentSize;
    }

    public class ListMatchResponse
    {
        public bool success;
        public List<MatchDesc> matches = new List<MatchDesc>();
    }

    public class CreateMatchResponse
    {
        public bool success;
        public string address;
        public int port;
        public override string ToString() => "[CreateMatchResponse]-success:" + success + "-address:" + address + "-port:" + port;
    }
}
