/*
 * A trip's schedule, which holds its days as a list of ScheduleDay.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class Schedule
    {
        public int Id { get; set; }
        public int TripId { get; set; }
        public List<ScheduleDay> ScheduleDays { get; set; }
    }
}
