using Xunit;

namespace Game.Tests
{
    public class LoginTests : TestHost
    {
        [Fact]
        public void SignInReachesSmartFox()
        {
            SignIn();
            Assert.Equal("player01", MyInfo.NAME);
        }
    }
}
