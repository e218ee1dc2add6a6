// Stand-in for the engine's UnityEngine.Rendering.CompareFunction: the depth and stencil tests, with the engine's numbers (materials take them as ints).
namespace UnityEngine.Rendering
{
    public enum CompareFunction
    {
        LessEqual = 4,
        Greater = 5,
    }
}
