// Stand-in for the host game's sound and engine namespaces: what the mod's files use of them.
namespace Verse.Sound
{
    public enum MessageSound { Standard }
}

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Exp(float power) => (float)System.Math.Exp(power);
    }
}
