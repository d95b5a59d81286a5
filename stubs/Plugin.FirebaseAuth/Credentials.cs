// Stand-in for the Plugin.FirebaseAuth plugin: what a user signs in with and what signing in gives back.
namespace Plugin.FirebaseAuth
{
    public interface IAuthCredential
    {
    }

    public interface IPhoneAuthCredential : IAuthCredential
    {
    }

    public interface IAuthResult
    {
    }

    public class PhoneNumberVerificationResult
    {
        public PhoneNumberVerificationResult(string verificationId)
        {
            VerificationId = verificationId;
        }

        public string VerificationId { get; }
    }
}
