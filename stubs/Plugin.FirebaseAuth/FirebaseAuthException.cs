// Stand-in for the Plugin.FirebaseAuth plugin: a failed sign-in.
using System;

namespace Plugin.FirebaseAuth
{
    public class FirebaseAuthException : Exception
    {
        public FirebaseAuthException(string message) : base(message)
        {
        }
    }
}
