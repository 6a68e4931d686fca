// Stand-in for Unity Test Tools' TestResultState (namespace UnityTest): only the type that ITestResult names; no value is used.
namespace UnityTest
{
    public enum TestResultState
    {
    }
}
