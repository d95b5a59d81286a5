/*
 * Plain data holder for one seat booking on a trip: its string Id and TripId, the booking time,
 * the seat count and seat numbers, departure details and a status string.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Booking
    {
        public string Id { get; set; }
        public int TripId { get; set; }
        public string UserId { get; set; }
        public DateTime DateTime { get; set; }
        public int NoOfSeats { get; set; }
        public string SeatNumbers { get; set; }
        public DateTime DepartureDate { get; set; }
        public TimeSpan DepartureTime { get; set; }
        public string DepartureCity { get; set; }
        public string Status { get; set; }
    }
}
