using Xunit;

namespace DallaVo.Tests
{
    public class DallaVoTests
    {
        [Fact]
        public void TestEchoesTheCallerText()
        {
            ILHPay pay = new DallaVo();
            Assert.Equal("POS1CALL SUCCESS", pay.Test("POS1"));
        }
    }
}
