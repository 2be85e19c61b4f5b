// 支付Web服务(payservice.asmx)的替身：仅供本机运行和测试使用，并非真实的支付服务。
// 订单和退款只保存在内存中，结果由收到的表单计算得出。
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;

namespace DallaVo.Stubs
{
    /// <summary>
    /// 支付Web服务替身
    /// </summary>
    public class PayService
    {
        private class Order
        {
            public decimal Amount;
            public decimal Refunded;
            public string AuthCode;
            public string Subject;
            public string BranchId;
            public string Device;//机具编号或服务器IP
        }

        private class Refund
        {
            public string OutTradeNo;
            public decimal Amount;
            public string BranchId;
            public string DeviceNo;
        }

        private readonly HttpListener mListener = new HttpListener();
        private readonly Dictionary<string, Order> mOrders = new Dictionary<string, Order>();
        private readonly Dictionary<string, Refund> mRefunds = new Dictionary<string, Refund>();

        /// <summary>
        /// 在指定前缀上开始监听
        /// </summary>
        /// <param name="aPrefix">监听前缀，如http://127.0.0.1:8086/payservice.asmx/</param>
        public PayService(string aPrefix)
        {
            mListener.Prefixes.Add(aPrefix);
            mListener.Start();
            mListener.BeginGetContext(OnRequest, null);
        }

        /// <summary>
        /// 停止监听
        /// </summary>
        public void Stop()
        {
            mListener.Close();
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8086/payservice.asmx/";
            new PayService(prefix);
            Console.WriteLine("支付服务替身正在监听 " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        private void OnRequest(IAsyncResult aResult)
        {
            HttpListenerContext context;
            try
            {
                context = mListener.EndGetContext(aResult);
                mListener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;//已停止
            }
            lock (mOrders)
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Dictionary<string, string> form = new Dictionary<string, string>();
                foreach (string pair in body.Split('&'))
                {
                    int index = pair.IndexOf('=');
                    if (index > 0)
                    {
                        form[WebUtility.UrlDecode(pair.Substring(0, index))] = WebUtility.UrlDecode(pair.Substring(index + 1));
                    }
                }
                string[] segments = context.Request.Url.Segments;
                string text = Answer(segments[segments.Length - 1], form);
                if (text == null)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                else
                {
                    byte[] xml = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n"
                        + "<string xmlns=\"http://tempuri.org/\">" + SecurityElement.Escape(text) + "</string>");
                    context.Response.ContentType = "text/xml; charset=utf-8";
                    context.Response.Close(xml, false);
                }
            }
        }

        /// <summary>
        /// 处理一个Web方法，未知方法返回null
        /// </summary>
        private string Answer(string aMethod, Dictionary<string, string> aForm)
        {
            Func<string, string> get = name => aForm.ContainsKey(name) ? aForm[name] : "";
            string outTradeNo = get("strOutTradeNo");
            Order order;
            decimal amount;
            switch (aMethod)
            {
                case "DallaVo":
                case "DallaVo2":
                case "DallaVo3":
                    if (get("strScoreNo") == "" || get("strPayKey") == "" || get("strAuthCode") == "" || outTradeNo == "")
                    {
                        return "FAIL|终端号、密码、付款码和订单号均不能为空";
                    }
                    if (!TryParseAmount(get("strTotalFree"), out amount))
                    {
                        return "FAIL|支付总额无效:" + get("strTotalFree");
                    }
                    if (mOrders.ContainsKey(outTradeNo))
                    {
                        return "FAIL|订单已支付:" + outTradeNo;
                    }
                    order = new Order { Amount = amount, AuthCode = get("strAuthCode"), Subject = get("strSubject"), BranchId = get("strBranchId") };
                    if (aMethod == "DallaVo2")
                    {
                        order.Device = get("aDeviceNo");
                    }
                    else if (aMethod == "DallaVo3")
                    {
                        order.Device = get("strIP");
                    }
                    mOrders[outTradeNo] = order;
                    return "SUCCESS|" + outTradeNo + "|" + Format(amount) + (order.Device == null ? "" : "|" + order.Device);

                case "DallaVoQuery":
                case "DallaVoQueryByAuthCode":
                    foreach (KeyValuePair<string, Order> item in mOrders)
                    {
                        if (aMethod == "DallaVoQuery" ? item.Key == outTradeNo : item.Value.AuthCode == get("strAuthCode"))
                        {
                            return "SUCCESS|" + item.Key + "|" + Format(item.Value.Amount) + "|" + Format(item.Value.Refunded);
                        }
                    }
                    return "FAIL|订单不存在";

                case "LhRefund":
                case "LhRefund2":
                    if (!mOrders.TryGetValue(outTradeNo, out order))
                    {
                        return "FAIL|订单不存在:" + outTradeNo;
                    }
                    if (!TryParseAmount(get("strRefundFee"), out amount) || amount > order.Amount - order.Refunded)
                    {
                        return "FAIL|退款金额无效或超过可退金额:" + get("strRefundFee");
                    }
                    order.Refunded += amount;
                    string refundNo = "RF" + (mRefunds.Count + 1).ToString("D6");
                    Refund refund = new Refund { OutTradeNo = outTradeNo, Amount = amount };
                    if (aMethod == "LhRefund2")
                    {
                        refund.BranchId = get("strBranchId");
                        refund.DeviceNo = get("strDeviceNo");
                    }
                    mRefunds[refundNo] = refund;
                    return "SUCCESS|" + refundNo + "|" + Format(amount) + (refund.DeviceNo == null ? "" : "|" + refund.BranchId + "|" + refund.DeviceNo);

                case "LhRefundQuery":
                    Refund found;
                    if (mRefunds.TryGetValue(get("strOutRefundNo"), out found) && found.OutTradeNo == outTradeNo)
                    {
                        return "SUCCESS|" + get("strOutRefundNo") + "|" + outTradeNo + "|" + Format(found.Amount);
                    }
                    return "FAIL|退款不存在";

                default:
                    return null;
            }
        }

        private static bool TryParseAmount(string aText, out decimal aAmount)
        {
            return decimal.TryParse(aText, NumberStyles.Number, CultureInfo.InvariantCulture, out aAmount) && aAmount > 0;
        }

        private static string Format(decimal aAmount)
        {
            return aAmount.ToString(CultureInfo.InvariantCulture);
        }
    }
}
