// Stand-in for Unity's UnityEngine.Assertions namespace (engine core): src only imports it.
namespace UnityEngine.Assertions
{
    public class AssertionException : System.Exception
    {
        public AssertionException(string message, string userMessage) : base(message + " " + userMessage)
        {
        }
    }
}
