/*
 * Declares a pair of string-to-string methods, one to encrypt and one to decrypt; implementers
 * choose the scheme.
 */
namespace PRIVARA.Common.Utilities
{
  public interface IStringEncryptor
  {
    string EncryptString(string plainText);
    
    string DecryptString(string encryptedText);
  }
}
