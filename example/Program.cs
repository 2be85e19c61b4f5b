/*
 * Runs one checkout from the command line: the args give the total, payment code and order number,
 * which are paid, queried and then refunded in full through ILHPay, printing each reply.
 */
using System;
using System.Globalization;

namespace DallaVo.Example
{
    /// <summary>
    /// 示例：以收银程序的方式调用DallaVo，参数为 支付总额 付款码 订单号
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            ILHPay pay = new DallaVo();
            Console.WriteLine(pay.Test("示例:"));
            Console.WriteLine(pay.Pay(1, 10000, "T001", "KEY001", args[0], args[1], "示例商品", args[2], "B01"));
            Console.WriteLine(pay.PayQuery(1, 10000, "T001", "KEY001", "DAN_SAO_ALI", args[2]));
            Console.WriteLine(pay.Refund(1, 10000, "T001", "KEY001", "DAN_SAO_ALI", args[2], decimal.Parse(args[0], CultureInfo.InvariantCulture)));
        }
    }
}
