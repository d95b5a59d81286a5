/*
 * Trip offered for booking, with its dates, start time, length, ticket rate, discount percentage,
 * picture bytes and three flags. BookingViewModel multiplies TicketRate by the selected seat
 * count.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Trip
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime DateStart { get; set; }
        public TimeSpan TimeStart { get; set; }
        public DateTime DateEnd { get; set; }
        public int Days { get; set; }
        public int TicketRate { get; set; }
        public int DiscountPercentage { get; set; }
        public byte[] Picture { get; set; }
        public bool IsUpcoming { get; set; }
        public bool IsScheduled { get; set; }
        public bool IsCustomized { get; set; }
    }
}
