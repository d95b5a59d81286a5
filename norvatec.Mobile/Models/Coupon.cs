/*
 * Discount coupon read by CouponService.GetCouponByCode, with an integer Discount and StartFrom
 * and Expiry dates.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Coupon
    {
        public string Code { get; set; }
        public int Discount { get; set; }
        public DateTime Expiry { get; set; }
        public DateTime StartFrom { get; set; }
    }
}
