using System;
using System.Runtime.InteropServices;

namespace DallaVo
{
    /// <summary>
    /// COM callers bind to this interface by its GUID. Changing the GUID, or the signature or order
    /// of any member, requires re-registering the assembly and breaks clients compiled against the
    /// old layout. Every member here must also be implemented by the DallaVo class, which exposes
    /// nothing else to COM.
    /// </summary>
    [Guid("ED52DD5E-F163-4839-ACD0-78A77EF54DDA")]
    public interface ILHPay
    {
        /// <summary>
        /// Late-bound callers such as scripts invoke members by these DispIds, so existing numbers
        /// must not change or be reused; a new member needs the next unused number, here 10.
        /// Parameters are passed by position, not by name, so reordering two string parameters
        /// would silently swap their values rather than fail. The same order must hold in the
        /// DallaVo class and in the DallaVoUtils call it forwards to.
        /// </summary>
        [DispId(1)]
        string Test(string str);
        /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns></returns>
        [DispId(2)]
        string Pay
        (
            int aServer,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号，レJ不同支付的订单号唯一
            string aBranchId//门店编号
        );

        /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns></returns>
        [DispId(3)]
        string Pay2
        (
            int aServerID,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订单号，レJ不同支付的订単号唯一
            string aBranchId,//门店编号
            string aDeviceNo//机具编号
        );

        /// <summary>
        /// 支付方法
        /// </summary>
        /// <returns></returns>
        [DispId(4)]
        string Pay3
        (
            int aServerID,//1:为http服务器,2:为https服务器
            int aTimeout,//超时时间（毫秒）
            string aScoreNo,//机具的终端号
            string aPwd,//机具的密码
            string aTotalFree,//支付总额
            string aAuthCode,
            string aSubject,//支付主题
            string aOutTradeNo,//商家订単号，レJ不同支付的订単号唯一
            string aBranchId,//门店编号
            string aIP//添加安装服务器的IP 如果是用于控制打印机等外设有返回信息则一般填写1.1.1.1
        );

        /// <summary>
        /// 获取订单当前状态
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付赣（支付宝：DAN_SAO_ALI，微信：DAN_SAO_WECHAT）</param>
        /// <param name="aOutTradeNo">商家订単号，レJ不同支付的订単号唯一</param>
        /// <returns></returns>
        [DispId(5)]
        string PayQuery(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aOutTradeNo);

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
        [DispId(6)]
        string PayQueryByAuthCode(
            int aServerID,
            int aTimeout,
            string aScoreNo,
            string aPwd,
            string aPayType,
            string aAuthCode);       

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
        [DispId(7)]
        string Refund(int aServerID,
                        int aTimeout,
                        string aScoreNo,
                        string aPwd,
                        string aPayType,
                        string aOutTradeNo,
                        decimal aRefundFree);

        /// <summary>
        /// 退货方法
        /// </summary>
        /// <param name="aServerID">1:为http服务器,2:为https服务器</param>
        /// <param name="aTimeout">超时时间（毫秒）</param>
        /// <param name="aScoreNo">机具的终端号</param>
        /// <param name="aPwd">机具的密码</param>
        /// <param name="aPayType">支付赣（支付宝：DAN_SAO_ALI，微信：DAN_SAO_WECHAT）</param>
        /// <param name="aOutTradeNo">商家订単号，レJ不同支付的订単号唯一</param>
        /// <param name="aRefundFree">退款金额</param>
        /// <returns></returns>
        [DispId(8)]
        string Refund2(int aServerID,
                        int aTimeout,
                        string aScoreNo,
                        string aPwd,
                        string aPayType,
                        string aOutTradeNo,
                        decimal aRefundFree,
                        string aBranchId,
                        string aDeviceNo);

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
        [DispId(9)]
        string RefundQuery(int aServerID,
                           int aTimeout,
                           string aScoreNo,
                           string aPwd,
                           string aPayType,
                           string aOutTradeNo,
                           string aOutRefundNo);
    }
}
