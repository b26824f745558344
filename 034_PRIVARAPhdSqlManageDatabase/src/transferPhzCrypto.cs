#define TRACE
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PRIVARA.PhdSql.ManageDatabase
{
	internal class transferPhzCrypto
	{
		/// <summary>
		/// This symmetric key is the ASCII value of the user password passed.
		/// </summary>
		private byte[] key;

		/// <summary>
		/// The initialization vector, built from the first 16 characters of the password.
		/// </summary>
		private byte[] ivKey;
		private CryptoStream cs;
		private const string holderFileName = "holder.phz3";
		private byte[] holder;
		private byte[] ivHolder;

		internal transferPhzCrypto( string pw )
		{
			new ASCIIEncoding();

			// forget hugely long passwords...
			if(pw != null && pw.Length > 32)
			{
				// Keeps the password within the 32-byte key buffer filled by primeKey.
				pw = pw.Substring(0,32);
			}

			string tempStr;//27aug13
			// Only the first 16 characters feed the IV, so it fits the 16-byte ivKey.
			if ( pw != null && pw.Length > 16 ) tempStr = pw.Substring(0,16); else tempStr = pw;

			if (pw == null || pw == string.Empty)	// no password input....
			{	
				// slap the "key" PW in as the default passphrase
				holder = Encoding.ASCII.GetBytes(defPw);
			}
			else
			{
				holder = Encoding.ASCII.GetBytes(pw);
			}
			// sets to default, 
			if(tempStr == null || tempStr == String.Empty)
			{
				// default IV
				ivHolder = Encoding.ASCII.GetBytes(defIv);
			}
			else
			{
				ivHolder = Encoding.ASCII.GetBytes(tempStr);
			}
		}

		private void primeKey(byte[] holder)
		{
			// Key is always 32 bytes to match the 256-bit key size; a shorter password is
			// zero-padded, e.g. a 5-character password fills bytes 0-4 and leaves bytes 5-31 as
			// zero. The source must not exceed 32 bytes or the copy overruns.
			key = new byte[32];
			for(int i = 0; i < holder.Length; i ++)
			{
				key[i] = holder[i];
			}
		}

		private void primeIvKey(byte[] holder)
		{
			// IV is always 16 bytes to match the 128-bit block; shorter sources are zero-padded
			// and the source must not exceed 16 bytes.
			ivKey = new byte[16];
			for(int i = 0; i < holder.Length; i ++)
			{
				ivKey[i] = holder[i];
			}
		}

		private string defPw = "PLACEHOLDER_DEFAULT_PASSWORD_32B";
		private string defIv = "PLACEHOLDER_IV16";

		public bool encryptFile(string password, string inFile, string outFile)
		{
			bool result = true; // innocent until proven otherwise

			Stopwatch myTimer = new Stopwatch(); // develop time
			myTimer.Start();

			// bootstrap the key and ivKey values...
			primeKey(holder);
			primeIvKey(ivHolder);

			FileStream fsOut = new FileStream(outFile, FileMode.Create);

			AesManaged aesb = makeAesObject();

			cs = new CryptoStream(fsOut, aesb.CreateEncryptor(key, ivKey), CryptoStreamMode.Write);

			FileStream fsInput = new FileStream(inFile, FileMode.Open);

			writeTheData(fsInput);

			// clean up
			fsInput.Close();

			// Runs only after the output is closed, so the result replaces inFile and outFile acts
			// as a temporary file.
			resetPhzFile(inFile, outFile);

			myTimer.Stop();

			Trace.WriteLine("");
			Trace.WriteLine("File encryption completed in " + myTimer.Elapsed.ToString());
			return result;
		}

		public bool decryptFile(string inFile, string outFile)
		{
			bool result = true;

			Stopwatch myTimer = new Stopwatch(); // develop time
			myTimer.Start();

			primeKey(holder);
			primeIvKey(ivHolder);

			FileStream fsOut = new FileStream(outFile, FileMode.Create);
			
			AesManaged aesb = makeAesObject();

			FileStream fsInput = null;
			try
			{
				cs = new CryptoStream(fsOut, aesb.CreateDecryptor(key, ivKey), CryptoStreamMode.Write);

				fsInput = new FileStream(inFile, FileMode.Open);

				writeTheData(fsInput);
			}
			finally
			{
				// clean up
				if (fsInput != null) fsInput.Close();
				fsOut.Close();
			}

			resetPhzFile(inFile, outFile);

			myTimer.Stop();

			Trace.WriteLine("");
			Trace.WriteLine("File decryption completed in " + myTimer.Elapsed.ToString());
			return result;
		}

		internal AesManaged makeAesObject()
		{
			AesManaged aes = new AesManaged();

			// UBER-256 bit encryption
			aes.KeySize = 256;

			aes.BlockSize = 128;

			return aes;
		}

		internal void writeTheData(FileStream fileInput)
		{				
			int data;

			while( (data = fileInput.ReadByte()) != -1 )
			{
				cs.WriteByte((byte)data);
			}

			// Closing the CryptoStream writes the final padded block and also closes the output
			// file it wraps.
			cs.Close();
		}

		private bool resetPhzFile(string inFile, string outFile)
		{
			bool result = true;

			try
			{
				// Any failing step is rethrown wrapped; a failure after this delete leaves the
				// data only in outFile.
				File.Delete(inFile);
				File.Copy(outFile, inFile);
				File.Delete(outFile);
			}
			catch(Exception e)
			{
				throw new Exception("File clean up failed.", e);
			}

			return result;
		}

		/// <summary>
		/// This method checks the file stream for all four bytes of the header...
		/// </summary>
		/// <param name="ff">The first four bytes of the filestream.</param>
		/// <returns>True if the bytes are a plain zip header and therefore the file is not encrypted.</returns>
		internal bool checkFourBytes(int[] ff)
		{
			bool ans = false;	// innocent until proven guilty

			// Two accepted signatures; either one marks the file as unencrypted. ff needs at least
			// 4 entries.
			if(ff[0] == 0x50)
			{
				if(ff[1] == 0x4b)
				{
					if(ff[2] == 0x03)
					{
						if(ff[3] == 0x02)
						{
							ans = true;
						}
					}
				}
			}

			if(ff[0] == 0x50)
			{
				if(ff[1] == 0x4b)
				{
					if(ff[2] == 0x03)
					{
						if(ff[3] == 0x04)
						{
							ans = true;
						}
					}
				}
			}

			return ans;
		}

		internal bool isEncryptedFile(string inFile)
		{
			bool ans = true; // innocent until proven otherwise
			FileStream fs;

			int [] ff = new int[4];

			fs = new FileStream(inFile, FileMode.Open);

			// copy the first 4 bytes of the file to an array
			for(int i = 0; i < 4; i ++)
			{
				// ReadByte gives -1 past the end, so files shorter than 4 bytes never match and
				// count as encrypted.
				ff[i] = fs.ReadByte();
			}

			fs.Close();

			// detects a plain zip header
			if(checkFourBytes(ff))
			{
				ans = false; // this is not an encrypted file
			}

			// all others return true
			return ans;
		}

	}
}
