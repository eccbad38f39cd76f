// Stand-in for Unity.Mathematics: src imports the namespace and uses none of its members.
namespace Unity.Mathematics
{
    public static class math
    {
    }
}
