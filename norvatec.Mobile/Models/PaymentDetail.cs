/*
 * Payment amounts for one booking, keyed by BookingId, which PaymentDetailService writes and reads
 * as whole integer columns.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class PaymentDetail
    {
        public string BookingId { get; set; }
        public int SeparateRoomCharges { get; set; }
        public int Discount { get; set; }
        public int TotalAmount { get; set; }
        public int RemainingAmount { get; set; }
        public int PaidAmount { get; set; }
    }
}
