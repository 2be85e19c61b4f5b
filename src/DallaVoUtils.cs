/*
 * Sends payment, query and refund calls to a remote web service as form-encoded HTTP POSTs and
 * returns the text carried in its XML reply. Each public operation appends a fixed operation name
 * to the base address from GetServerURL and joins its URL-encoded arguments into a field string.
 * It then passes both, with the timeout, to RequestWebService. That method posts the bytes, reads
 * the reply as UTF-8 and passes it to GetReturnValueFromXML, which reduces the XML to its text.
 * The operations catch any exception from this chain and return its message behind a fixed error
 * prefix, so a result is either service text or that prefixed message. The class holds only
 * constant values, so calls are independent of each other.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;

namespace DallaVo
{
    /// <summary>
    /// HTTP POST请求类
    /// </summary>
    public class DallaVoUtils
    {

        /// <summary>
        /// 服务地址
        /// </summary>
        private const string PAY_SERVER = "http://203.0.113.10:8086/payservice.asmx/";

        /// <summary>
        /// https服务地址
        /// </summary>
        private const string PAY_SERVER_HTTPS = "https://pay.example/payservice.asmx/";


        /// <summary>
        /// 类名
        /// </summary>
        public static readonly string CLASS_NAME = "DallaVoUtils";

        /// <summary>
        /// 支付相关方法名
        /// </summary>
        private const string PAY = "DallaVo";
        //添加机具编号
        private const string PAY2 = "DallaVo2";
        //添加服务器IP
        private const string PAY3 = "DallaVo3";
        /// <summary>
        /// Operation names are appended straight after the base address, so server 1 with no
        /// override queries the HTTP base followed by DallaVoQuery. Each name must match an
        /// operation the service publishes, or the POST fails and comes back as an error string.
        /// </summary>
        private const string PAY_QUERY = "DallaVoQuery";
        private const string PAY_QUERY_BY_AUTHCODE = "DallaVoQueryByAuthCode";

        /// <summary>
        /// 退货相关方法名
        /// </summary>
        private const string REFUND = "LhRefund";
        //添加机具编号
        private const string REFUND2 = "LhRefund2";
        /// <summary>
        /// The refund operations carry an Lh prefix rather than DallaVo; like the others, they are
        /// used exactly as written in the request path.
        /// </summary>
        private const string REFUND_QUERY = "LhRefundQuery";

        /// <summary>
        /// 根据服务器索引值取得实际的服务器地址，环境变量DALLAVO_PAY_SERVER、DALLAVO_PAY_SERVER_HTTPS设定时优先
        /// </summary>
        /// <param name="aServerIndex">服务器索引值</param>
        /// <returns></returns>
        private static string GetServerURL(int aServerIndex)
        {
            // Only 2 selects HTTPS; 1 and every other value, such as 0, 3 or -1, resolve to the
            // HTTP address.
            if (aServerIndex == 1)
            {
                // The environment is read on every call. An unset variable yields null, so ??
                // falls back to the built-in address. Any override must end with a slash, because
                // operation names are appended without one.
                return Environment.GetEnvironmentVariable("DALLAVO_PAY_SERVER") ?? PAY_SERVER;
            }
            else if (aServerIndex == 2)
            {
                // Same override rule, with a separate variable for the HTTPS address.
                return Environment.GetEnvironmentVariable("DALLAVO_PAY_SERVER_HTTPS") ?? PAY_SERVER_HTTPS;
            }
            else
            {
                return Environment.GetEnvironmentVariable("DALLAVO_PAY_SERVER") ?? PAY_SERVER;
            }
        }


        /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns>返回成功及订单号，或错误信息</returns>
        public static string Pay(
            int aServer,//服务器 1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号，レJ不同支付的订单号唯一
            string aBranchId)//门店编号
        {
            // For example, aServer 2 with no override gives the HTTPS base immediately followed by
            // DallaVo.
            string url = GetServerURL(aServer) + PAY;
            StringBuilder sbostr = new StringBuilder();

            // Every text value is URL-encoded so that characters like & or = cannot split a field:
            // "A B&C" becomes "A+B%26C". A null argument encodes to null, which leaves an empty
            // field such as strScoreNo=.
            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strBranchId=" + WebUtility.UrlEncode(aBranchId));
            // The total is passed through as text, with no numeric check or reformatting here, so
            // the service receives exactly what the caller wrote.
            sbostr.Append("&strTotalFree=" + WebUtility.UrlEncode(aTotalFree));
            sbostr.Append("&strAuthCode=" + WebUtility.UrlEncode(aAuthCode));
            sbostr.Append("&strSubject=" + WebUtility.UrlEncode(aSubject));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));

            String result = "";
            try
            {
                // Anything thrown while building, sending or reading the request is caught below,
                // such as a timeout, an HTTP error status or a reply that is not XML.
                result = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                // The error text is a fixed prefix plus the exception message, so callers can tell
                // a failure only by checking how the returned string starts.
                result = "网络错误:" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 支付方法（带机具编号）
        /// </summary>
        /// <returns>返回成功及订单号，或错误信息</returns>
        public static string Pay2(
            int aServerID,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号
            string aBranchId,//门店编号
            string aDeviceNo)//机具编号
        {
            // Builds the same fields as Pay and posts them to the DallaVo2 operation instead.
            string url = GetServerURL(aServerID) + PAY2;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strBranchId=" + WebUtility.UrlEncode(aBranchId));
            sbostr.Append("&strTotalFree=" + WebUtility.UrlEncode(aTotalFree));
            sbostr.Append("&strAuthCode=" + WebUtility.UrlEncode(aAuthCode));
            sbostr.Append("&strSubject=" + WebUtility.UrlEncode(aSubject));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));
            // The device number is posted under the key aDeviceNo.
            sbostr.Append("&aDeviceNo=" + WebUtility.UrlEncode(aDeviceNo));

            String result = "";
            try
            {
                result = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                result = "网络错误:" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 支付方法（带服务器IP）
        /// </summary>
        /// <returns>返回成功及订单号，或错误信息</returns>
        public static string Pay3(
            int aServerID,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号
            string aBranchId,//门店编号
            string aIP)//安装服务器的IP
        {
            // Same fields as Pay, sent to the DallaVo3 operation.
            string url = GetServerURL(aServerID) + PAY3;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strBranchId=" + WebUtility.UrlEncode(aBranchId));
            sbostr.Append("&strTotalFree=" + WebUtility.UrlEncode(aTotalFree));
            sbostr.Append("&strAuthCode=" + WebUtility.UrlEncode(aAuthCode));
            sbostr.Append("&strSubject=" + WebUtility.UrlEncode(aSubject));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));
            // The IP is posted as strIP; the target address still comes only from aServerID.
            sbostr.Append("&strIP=" + WebUtility.UrlEncode(aIP));

            String result = "";
            try
            {
                result = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                result = "网络错误:" + ex.Message;
            }
            return result;
        }

        /// <summary>
        /// 获取订单当前状态
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付赣（支付宝：DAN_SAO_ALI，微信：DAN_SAO_WECHAT）</param>
        /// <param name="aOutTradeNo">商家订单号，レJ不同支付的订单号唯一</param>
        /// <returns></returns>
        public static string PayQuery(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aOutTradeNo)
        {
            // A query posts only the credentials, payment type and order number, with no amount or
            // store number.
            string url = GetServerURL(aServerID) + PAY_QUERY;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strPayType=" + WebUtility.UrlEncode(aPayType));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));

            string str = null;
            try
            {
                str = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                // Failures use the same prefixed form as in the payment methods, so one check on
                // the caller side covers every operation.
                str = "网络错误:" + ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 获取订单当前状态通过付款码（wap支付、声波付款专用）
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付赣（支付宝：DAN_SAO_ALI，微信：DAN_SAO_WECHAT）</param>
        /// <param name="aAuthCode">付款二维码</param>
        /// <returns></returns>
        public static string PayQueryByAuthCode(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aAuthCode)
        {
            // Same fields as PayQuery, except that the payment code replaces the order number,
            // under its own operation name.
            string url = GetServerURL(aServerID) + PAY_QUERY_BY_AUTHCODE;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strPayType=" + WebUtility.UrlEncode(aPayType));
            sbostr.Append("&strAuthCode=" + WebUtility.UrlEncode(aAuthCode));

            string str = null;
            try
            {
                str = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                str = "网络错误:" + ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 退货方法
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付赣（支付宝：DAN_SAO_ALI，微信：DAN_SAO_WECHAT）</param>
        /// <param name="aOutTradeNo">商家订单号，レJ不同支付的订单号唯一</param>
        /// <param name="aRefundFree">退款金额</param>
        /// <returns></returns>
        public static string Refund(int aServerID,
                                    int aTimeout,
                                    string aScoreNo,
                                    string aPwd,
                                    string aPayType,
                                    string aOutTradeNo,
                                    decimal aRefundFree)
        {
            // The refund fields mirror PayQuery plus the amount, posted to the LhRefund operation.
            string url = GetServerURL(aServerID) + REFUND;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strPayType=" + WebUtility.UrlEncode(aPayType));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));
            // The decimal is appended through its default ToString without URL-encoding, so it
            // follows the current culture's number format. With a dot separator, 12.50m is sent as
            // strRefundFee=12.50.
            sbostr.Append("&strRefundFee=" + aRefundFree);

            string str = null;
            try
            {
                str = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                str = "网络错误:" + ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 退货方法（带门店编号及机具编号）
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付类型</param>
        /// <param name="aOutTradeNo">商家订单号</param>
        /// <param name="aRefundFree">退款金额</param>
        /// <param name="aBranchId">门店编号</param>
        /// <param name="aDeviceNo">机具编号</param>
        /// <returns></returns>
        public static string Refund2(int aServerID,
                                     int aTimeout,
                                     string aScoreNo,
                                     string aPwd,
                                     string aPayType,
                                     string aOutTradeNo,
                                     decimal aRefundFree,
                                     string aBranchId,
                                     string aDeviceNo)
        {
            // Posts the Refund fields plus the store and device numbers, which follow the amount
            // in the body.
            string url = GetServerURL(aServerID) + REFUND2;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strPayType=" + WebUtility.UrlEncode(aPayType));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));
            sbostr.Append("&strRefundFee=" + aRefundFree);
            sbostr.Append("&strBranchId=" + WebUtility.UrlEncode(aBranchId));
            sbostr.Append("&strDeviceNo=" + WebUtility.UrlEncode(aDeviceNo));

            string str = null;
            try
            {
                str = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                str = "网络错误:" + ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 获取退款状态方法
        /// </summary>
        /// <param name="aServerID"></param>
        /// <param name="aTimeout"></param>
        /// <param name="aScoreNo"></param>
        /// <param name="aPwd"></param>
        /// <param name="aPayType"></param>
        /// <param name="aOutTradeNo"></param>
        /// <param name="aOutRefundNo"></param>
        /// <returns></returns>
        public static string RefundQuery(int aServerID,
                                         int aTimeout,
                                         string aScoreNo,
                                         string aPwd,
                                         string aPayType,
                                         string aOutTradeNo,
                                         string aOutRefundNo)
        {
            // Posts the order number and the refund number as separate fields to LhRefundQuery.
            string url = GetServerURL(aServerID) + REFUND_QUERY;
            StringBuilder sbostr = new StringBuilder();

            sbostr.Append("strScoreNo=" + WebUtility.UrlEncode(aScoreNo));
            sbostr.Append("&strPayKey=" + WebUtility.UrlEncode(aPwd));
            sbostr.Append("&strPayType=" + WebUtility.UrlEncode(aPayType));
            sbostr.Append("&strOutTradeNo=" + WebUtility.UrlEncode(aOutTradeNo));
            sbostr.Append("&strOutRefundNo=" + WebUtility.UrlEncode(aOutRefundNo));

            string str = null;
            try
            {
                str = RequestWebService(url, sbostr.ToString(), aTimeout);
            }
            catch (Exception ex)
            {
                str = "网络错误:" + ex.Message;
            }
            return str;
        }

        /// <summary>
        /// 以POST方式请求WebService，返回结果中的文本
        /// </summary>
        /// <param name="aUrl">请求地址</param>
        /// <param name="aPostData">POST数据</param>
        /// <param name="aTimeout">超时时间（毫秒），不大于0时为30秒</param>
        /// <returns></returns>
        public static string RequestWebService(string aUrl, string aPostData, int aTimeout)
        {
            // Zero or negative timeouts become 30 000 ms, so both 0 and -1 give a 30-second limit;
            // positive values are used as milliseconds.
            if (aTimeout <= 0)
            {
                aTimeout = 30000;
            }

            // For http and https addresses, WebRequest.Create returns an HttpWebRequest, which the
            // cast requires.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(aUrl);
            request.Method = "POST";
            // The content type declares the key=value&key=value body that every operation builds.
            request.ContentType = "application/x-www-form-urlencoded";
            // DefaultCredentials supplies the process's own Windows identity if the server asks
            // for integrated authentication.
            request.Credentials = CredentialCache.DefaultCredentials;
            // The timeout covers GetRequestStream and GetResponse. Exceeding it throws
            // WebException, which the calling operation turns into its error string.
            request.Timeout = aTimeout;

            // ContentLength is the UTF-8 byte count of the body. Every text field was URL-encoded,
            // so the body is ASCII and bytes equal characters.
            byte[] postBytes = Encoding.UTF8.GetBytes(aPostData);
            request.ContentLength = postBytes.Length;
            // Disposing the stream completes the body, and this has to happen before GetResponse
            // asks for the reply.
            using (Stream requestStream = request.GetRequestStream())
            {
                requestStream.Write(postBytes, 0, postBytes.Length);
            }

            string responseText;
            // GetResponse throws WebException on error status codes such as 500, so only
            // successful replies reach the reader.
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                // The reply is decoded as UTF-8 regardless of any charset in its headers.
                responseText = reader.ReadToEnd();
            }

            // Only the text of the XML is returned; element names and namespaces are discarded.
            return GetReturnValueFromXML(responseText);
        }

        /// <summary>
        /// 取得XML中的文本内容
        /// </summary>
        /// <param name="aXML">XML字符串</param>
        /// <returns></returns>
        private static string GetReturnValueFromXML(string aXML)
        {
            XmlDocument doc = new XmlDocument();
            // With no resolver set, LoadXml does not fetch any external DTD or entity the reply
            // refers to.
            doc.XmlResolver = null;
            // An empty or malformed reply throws XmlException here, and the calling operation
            // reports it with the same error prefix as a network failure.
            doc.LoadXml(aXML);
            // InnerText joins all text nodes in document order without separators, so
            // <string>OK|123</string> yields OK|123.
            return doc.InnerText;
        }

    }
}
