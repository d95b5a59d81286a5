/*
 * One timed item within a schedule day, linked by ScheduleDayId, with a title, a short
 * description, an Icon string and a time of day.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class ScheduleActivity
    {
        public int Id { get; set; }
        public int ScheduleDayId { get; set; }
        public string Title { get; set; }
        public string ShortDescription { get; set; }
        public string Icon { get; set; }
        public TimeSpan Time { get; set; }
    }
}
