// Stand-in for Unity's UnityEngine.Ping: a real ICMP echo in the background; isDone stays false without a reply.
namespace UnityEngine
{
    public sealed class Ping
    {
        volatile bool done;
        public bool isDone => done;
        public int time { get; private set; } = -1;

        public Ping(string address)
        {
            System.Threading.Tasks.Task.Run(async () =>
            {
                using var p = new System.Net.NetworkInformation.Ping();
                var r = await p.SendPingAsync(address, 2000);
                if (r.Status == System.Net.NetworkInformation.IPStatus.Success) { time = (int)r.RoundtripTime; done = true; }
            });
        }
    }
}
