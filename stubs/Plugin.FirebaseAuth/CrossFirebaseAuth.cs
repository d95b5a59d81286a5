// Stand-in for the Plugin.FirebaseAuth plugin: phone sign-in with a six-digit code sent by SMS.
using System;
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Plugin.FirebaseAuth
{
    public static class CrossFirebaseAuth
    {
        public static event Action<string, string> SmsSent;

        public static FirebaseAuthService Current { get; } = new FirebaseAuthService();

        internal static void SendSms(string phoneNumber, string text)
        {
            SmsSent?.Invoke(phoneNumber, text);
        }
    }

    public class FirebaseAuthService
    {
        readonly ConcurrentDictionary<string, string> sentCodes = new ConcurrentDictionary<string, string>();

        internal FirebaseAuthService()
        {
            PhoneAuthProvider = new PhoneAuthProvider(sentCodes);
            Instance = new Auth(sentCodes);
        }

        public PhoneAuthProvider PhoneAuthProvider { get; }
        public Auth Instance { get; }
    }

    public class PhoneAuthProvider
    {
        readonly ConcurrentDictionary<string, string> sentCodes;

        internal PhoneAuthProvider(ConcurrentDictionary<string, string> sentCodes)
        {
            this.sentCodes = sentCodes;
        }

        public Task<PhoneNumberVerificationResult> VerifyPhoneNumberAsync(string phoneNumber)
        {
            string verificationId = Guid.NewGuid().ToString();
            string code = NewCode();
            sentCodes[verificationId] = code;
            // No SMS goes out here: the code reaches only handlers of SmsSent, while the plugin
            // has Firebase send a real text message to the number.
            CrossFirebaseAuth.SendSms(phoneNumber, code + " is your verification code.");
            return Task.FromResult(new PhoneNumberVerificationResult(verificationId));
        }

        public IPhoneAuthCredential GetCredential(string verificationId, string verificationCode)
        {
            return new PhoneAuthCredential(verificationId, verificationCode);
        }

        static string NewCode()
        {
            var bytes = new byte[4];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return (BitConverter.ToUInt32(bytes, 0) % 1000000).ToString("D6");
        }
    }

    public class Auth
    {
        readonly ConcurrentDictionary<string, string> sentCodes;

        internal Auth(ConcurrentDictionary<string, string> sentCodes)
        {
            this.sentCodes = sentCodes;
        }

        public async Task<IAuthResult> SignInWithCredentialAsync(IAuthCredential credential)
        {
            if (credential is PhoneAuthCredential phone
                && sentCodes.TryGetValue(phone.VerificationId, out string code)
                && code == phone.VerificationCode)
            {
                return new AuthResult();
            }

            throw new FirebaseAuthException("The verification code is invalid.");
        }

        class AuthResult : IAuthResult
        {
        }
    }

    class PhoneAuthCredential : IPhoneAuthCredential
    {
        public PhoneAuthCredential(string verificationId, string verificationCode)
        {
            VerificationId = verificationId;
            VerificationCode = verificationCode;
        }

        public string VerificationId { get; }
        public string VerificationCode { get; }
    }
}
