/*
 * Static facade for string encryption. Its static constructor builds one Ninject kernel with
 * EncryptionModule, which binds IStringEncryptor to TripleDESStringEncryptor. Each EncryptString
 * or DecryptString call resolves an encryptor from that kernel and delegates to it.
 */
using Ninject.Core;
namespace PRIVARA.Common.Utilities
{
    public class StringEncryptor
    {
        private static IKernel _kernel;
        
        static StringEncryptor()
        {
            _kernel = new StandardKernel(new EncryptionModule());
        }

        public static string EncryptString(string plainText)
        {
            return _kernel.Get<IStringEncryptor>().EncryptString(plainText);
        }

        public static string DecryptString(string encryptedText)
        {
            return _kernel.Get<IStringEncryptor>().DecryptString(encryptedText);
        }
    }

    public class EncryptionModule : StandardModule
    {
        public override void Load()
        {
            Bind<IStringEncryptor>().To<TripleDESStringEncryptor>();
        }
    }
}
