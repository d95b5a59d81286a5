/*
 * News item read by NewsFeedService; Picture stays null when the stored picture is not a byte
 * array.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class NewsFeed
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DateTime Date { get; set; }
        public byte[] Picture { get; set; }
        public string Url { get; set; }
        public int Views { get; set; }
    }
}
