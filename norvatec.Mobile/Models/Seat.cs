/*
 * One numbered seat on a trip; BookingViewModel treats an IsAvailable of false as booked.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Seat
    {
        public int Id { get; set; }
        public int TripId { get; set; }
        public int Number { get; set; }
        public bool IsAvailable { get; set; }
    }
}
