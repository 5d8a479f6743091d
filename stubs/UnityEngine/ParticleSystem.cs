// Stand-in for Unity's UnityEngine.ParticleSystem (written from the game's calls): only found and hidden by the game.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
    }
}
