/*
 * One numbered day of a Schedule, linked by ScheduleId, carrying its date and its list of
 * activities.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class ScheduleDay
    {
        public int Id { get; set; }
        public int ScheduleId { get; set; }
        public int Day { get; set; }
        public DateTime Date { get; set; }
        public List<ScheduleActivity> ScheduleActivities { get; set; }
    }
}
