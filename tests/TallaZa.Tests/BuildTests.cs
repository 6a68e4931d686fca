using Xunit;

namespace TallaZa.Tests
{
    public class BuildTests
    {
        [Fact]
        public void GameAssemblyLoads()
        {
            Assert.Equal("TallaZa", typeof(LSDateTime).Assembly.GetName().Name);
        }
    }
}
