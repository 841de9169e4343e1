// Stand-in for UnityEngine (Unity engine): 2D colliders, rigidbodies, queries and trigger/collision messages.
namespace UnityEngine
{
    public static class Physics2D
    {
        internal static void Step(float dt) { }
        internal static void ResetAll() { }
    }
}
