/*
 * Exposes the payment, query and refund operations to COM clients through the ILHPay interface.
 * Each method passes its arguments unchanged to the DallaVoUtils method of the same name and
 * returns that string as it comes back. The class keeps no state, so calls may come in any order.
 * A later query or refund refers to a payment only through the merchant order number the caller
 * passes again. Request and reply failures reach the COM caller as a returned error string rather
 * than as an exception, because DallaVoUtils catches them.
 */
using System;
using System.Runtime.InteropServices;

namespace DallaVo
{
    /// <summary>
    /// The Guid fixes the identity COM clients create. ClassInterfaceType.None suppresses a
    /// generated class interface, so clients reach these methods only through ILHPay and the
    /// DispIds 1 to 9 it assigns.
    /// </summary>
    [Guid("A9077455-3AE0-4AAF-B967-B4DDD27F874D")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(ILHPay))]
    public class DallaVo : ILHPay
    {
        #region Implementation of ILHPay

        /// <summary>
        /// Connectivity check that makes no network call: it echoes the input with a fixed suffix,
        /// so "abc" returns "abcCALL SUCCESS" and null returns the suffix alone.
        /// </summary>
        public string Test(string str) 
         {
            return str + "CALL SUCCESS";
        }

        #endregion
        #region public Method

        /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns></returns>
        public string Pay
        (
            int aServer,//服务器 1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号，レJ不同支付的订单号唯一
            string aBranchId//门店编号
        )
        {
            // aServer selects the endpoint: 1 is the HTTP service, 2 the HTTPS one, and any other
            // value falls back to HTTP. The total stays a string and is sent exactly as given.
            return DallaVoUtils.Pay(aServer,aTimeout,aScoreNo,aPwd,aTotalFree,aAuthCode,aSubject,aOutTradeNo,aBranchId);
        }

        /// <summary>
        /// Pay with a device number added; it forwards to DallaVoUtils.Pay2, which posts to its own
        /// operation name.
        /// </summary>
        public string Pay2
        (
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aTotalFree,
            string aAuthCode,
            string aSubject,
            string aOutTradeNo,
            string aBranchId,
            string aDeviceNo
        )
        {
            return DallaVoUtils.Pay2(aServerID, aTimeout, aScoreNo, aPwd, aTotalFree, aAuthCode, aSubject, aOutTradeNo, aBranchId, aDeviceNo);
        }
                /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns></returns>
        public string Pay3
        (
            int aServerID,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号，レJ不同支付的订单号唯一
            string aBranchId,//门店编号
            string aIP//添加安装服务器的IP 如果是用于控制打印机等外设有返回信息则一般填写1.1.1.1
        )
        {
           // The IP only becomes one more posted field; the server choice still comes from
           // aServerID alone.
           return DallaVoUtils.Pay3(aServerID,aTimeout,aScoreNo,aPwd,aTotalFree,aAuthCode,aSubject,aOutTradeNo,aBranchId,aIP);
           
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
        public string PayQuery(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aOutTradeNo)
        {
            // aPayType is forwarded as is, with no check that it names a known payment type.
            return DallaVoUtils.PayQuery(aServerID,aTimeout,aScoreNo,aPwd,aPayType,aOutTradeNo);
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
        public string PayQueryByAuthCode(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aAuthCode)
        {
            // Same lookup as PayQuery but keyed by the scanned payment code instead of the
            // merchant order number.
            return DallaVoUtils.PayQueryByAuthCode( aServerID, aTimeout,
         aScoreNo,  aPwd, aPayType, aAuthCode);        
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
        public string Refund(int aServerID,
                                    int aTimeout,
                                    string aScoreNo,
                                    string aPwd,
                                    string aPayType,
                                    string aOutTradeNo,
                                    decimal aRefundFree)
        {
            // The refund amount is a decimal here, unlike the string totals of the Pay methods.
            // DallaVoUtils writes it into the form with its default text formatting.
            return DallaVoUtils.Refund(aServerID,aTimeout,aScoreNo,aPwd,aPayType,aOutTradeNo,aRefundFree);
        }

        /// <summary>
        /// Refund with a store number and a device number added, exposed as DispId 8.
        /// </summary>
        public string Refund2(int aServerID,
                                    int aTimeout,
                                    string aScoreNo,
                                    string aPwd,
                                    string aPayType,
                                    string aOutTradeNo,
                                    decimal aRefundFree,
                                    string aBranchId,
                                    string aDeviceNo)
        {
            return DallaVoUtils.Refund2(aServerID, aTimeout, aScoreNo, aPwd, aPayType, aOutTradeNo, aRefundFree, aBranchId,aDeviceNo);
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
        public string RefundQuery(
            int aServerID,
           int aTimeout,
           string aScoreNo,
           string aPwd,
           string aPayType,
           string aOutTradeNo,
           string aOutRefundNo)
        {
            // The merchant order number and aOutRefundNo are both forwarded and posted as separate
            // fields.
            return DallaVoUtils.RefundQuery(aServerID, aTimeout, aScoreNo, aPwd, aPayType, aOutTradeNo, aOutRefundNo);
        }

        #endregion
    }
}
