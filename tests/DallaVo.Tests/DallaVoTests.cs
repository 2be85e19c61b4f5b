/*
 * Exercises each ILHPay call against an in-process PayService stub and checks the exact reply
 * strings the stub builds from the posted forms. The constructor starts a stub on a free loopback
 * port and sends DallaVo there through DALLAVO_PAY_SERVER. Dispose stops the stub and clears the
 * variables. Some tests point the variables at an unreachable address to check that failures come
 * back as 网络错误 replies.
 */
using System;
using System.Net;
using System.Net.Sockets;
using DallaVo.Stubs;
using Xunit;

namespace DallaVo.Tests
{
    // 所有测试在同一个类中依次运行，因此修改环境变量不会相互竞争
    public class DallaVoTests : IDisposable
    {
        /// <summary>
        /// Port 1 on loopback normally has no listener, so connections to it are refused quickly.
        /// </summary>
        private const string UNREACHABLE = "http://127.0.0.1:1/payservice.asmx/";
        private readonly ILHPay mPay = new DallaVo();
        private readonly PayService mService;
        private readonly string mServer;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty stub, which
        /// is why each first refund is numbered RF000001. Binding port 0 lets the OS pick a free
        /// port, and the probe releases it before the stub takes it.
        /// </summary>
        public DallaVoTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            mServer = "http://127.0.0.1:" + port + "/payservice.asmx/";
            mService = new PayService(mServer);
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER", mServer);
        }

        public void Dispose()
        {
            mService.Stop();
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER", null);
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER_HTTPS", null);
        }

        /// <summary>
        /// The auth code is always AUTH- plus the order number, which
        /// PayQueryByAuthCodeFindsThePaidOrder relies on. Queries echo the amount 10.00 with both
        /// of its decimals.
        /// </summary>
        private string PayOrder(string aOutTradeNo)
        {
            return mPay.Pay(1, 5000, "T01", "KEY01", "10.00", "AUTH-" + aOutTradeNo, "测试商品", aOutTradeNo, "B01");
        }

        [Fact]
        public void TestEchoesTheCallerText()
        {
            Assert.Equal("POS1CALL SUCCESS", mPay.Test("POS1"));
        }

        [Fact]
        public void PayRecordsTheOrder()
        {
            Assert.Equal("SUCCESS|O1|12.50", mPay.Pay(1, 5000, "T01", "KEY01", "12.50", "AUTH1", "测试商品", "O1", "B01"));
            // The subject and order number contain & and +. These must be URL-encoded in the form,
            // or the stub's decoding would split the subject or turn O1+A into O1 A.
            Assert.Equal("SUCCESS|O1+A|1.00", mPay.Pay(1, 5000, "T01", "KEY01", "1.00", "AUTH1A", "A&B", "O1+A", "B01"));
        }

        [Fact]
        public void Pay2SendsTheDeviceNumber()
        {
            Assert.Equal("SUCCESS|O2|3.00|D07", mPay.Pay2(1, 5000, "T01", "KEY01", "3.00", "AUTH2", "测试商品", "O2", "B01", "D07"));
        }

        [Fact]
        public void Pay3SendsTheServerIP()
        {
            Assert.Equal("SUCCESS|O3|3.00|1.1.1.1", mPay.Pay3(1, 5000, "T01", "KEY01", "3.00", "AUTH3", "测试商品", "O3", "B01", "1.1.1.1"));
        }

        [Fact]
        public void PayQueryFindsThePaidOrder()
        {
            PayOrder("O4");
            // The last field is the refunded total, and a zero decimal formats as 0.
            Assert.Equal("SUCCESS|O4|10.00|0", mPay.PayQuery(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O4"));
        }

        [Fact]
        public void PayQueryByAuthCodeFindsThePaidOrder()
        {
            PayOrder("O5");
            Assert.Equal("SUCCESS|O5|10.00|0", mPay.PayQueryByAuthCode(1, 5000, "T01", "KEY01", "DAN_SAO_WECHAT", "AUTH-O5"));
        }

        [Fact]
        public void RefundRefundsPartOfTheOrder()
        {
            PayOrder("O6");
            Assert.Equal("SUCCESS|RF000001|4.5", mPay.Refund(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O6", 4.5m));
            Assert.Equal("SUCCESS|O6|10.00|4.5", mPay.PayQuery(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O6"));
        }

        [Fact]
        public void Refund2SendsBranchAndDeviceNumber()
        {
            PayOrder("O7");
            Assert.Equal("SUCCESS|RF000001|4|B02|D07", mPay.Refund2(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O7", 4m, "B02", "D07"));
        }

        [Fact]
        public void RefundQueryFindsTheRefund()
        {
            PayOrder("O8");
            mPay.Refund(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O8", 4m);
            Assert.Equal("SUCCESS|RF000001|O8|4", mPay.RefundQuery(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O8", "RF000001"));
        }

        [Fact]
        public void ServerIndexTwoGoesToHttpsAndOthersToHttp()
        {
            // Only server index 2 should reach the working stub through the HTTPS variable.
            // Indexes 1 and 3 go to the unreachable address.
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER", UNREACHABLE);
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER_HTTPS", mServer);
            Assert.Equal("SUCCESS|O9|12.50", mPay.Pay(2, 5000, "T01", "KEY01", "12.50", "AUTH9", "测试商品", "O9", "B01"));
            Assert.StartsWith("网络错误:", mPay.PayQuery(1, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O9"));
            Assert.StartsWith("网络错误:", mPay.PayQuery(3, 5000, "T01", "KEY01", "DAN_SAO_ALI", "O9"));
        }

        [Fact]
        public void TimeoutOfZeroBecomesThirtySeconds()
        {
            Assert.Equal("SUCCESS|O10|12.50", mPay.Pay(1, 0, "T01", "KEY01", "12.50", "AUTH10", "测试商品", "O10", "B01"));
        }

        [Fact]
        public void FailedCallsComeBackAsNetworkError()
        {
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER", UNREACHABLE);
            Assert.StartsWith("网络错误:", PayOrder("O11"));
            // This path lies outside the stub's listener prefix, so the server answers with an
            // HTTP error status instead of a reply. That second kind of failure must also become
            // 网络错误.
            Environment.SetEnvironmentVariable("DALLAVO_PAY_SERVER", mServer.Replace("payservice.asmx/", "missing/"));
            Assert.StartsWith("网络错误:", PayOrder("O11"));
        }
    }
}
