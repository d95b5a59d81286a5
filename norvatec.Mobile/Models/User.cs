/*
 * App user profile: mobile number, name, email, city, picture bytes, a Firebase messaging token
 * and a blocked flag.
 */
using System;
using System.Collections.Generic;

namespace norvatec.Mobile.Models
{
    public class User
    {
        public string Mobile { get; set; }
        public string FullName { get; set; }
        public string Email { get; set; }
        public string City { get; set; }
        public byte[] Picture { get; set; }
        public DateTime DateTime { get; set; }
        public string FirebaseMessagingToken { get; set; }
        public bool IsBlocked { get; set; }
    }
}
