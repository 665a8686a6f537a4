// Stands in for UnityEngine.Assertions (the game only imports the namespace).
namespace UnityEngine.Assertions
{
    public static class Assert { }
}
