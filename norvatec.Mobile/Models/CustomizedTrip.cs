/*
 * Row read by CustomizedTripService; TripId links it to a Trip, and TimeStart is parsed from the
 * stored time's text.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class CustomizedTrip
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Days { get; set; }
        public int TicketRate { get; set; }
        public TimeSpan TimeStart { get; set; }
        public int TripId { get; set; }
    }
}
