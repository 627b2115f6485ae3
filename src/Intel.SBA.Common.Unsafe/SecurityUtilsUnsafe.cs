/*
 * Static helpers that keep secret text inside SecureString while it is generated, hashed,
 * RSA-encrypted or decrypted, written to or read from XML, compared, or checked for complexity.
 * Each operation copies the secret into an unmanaged buffer or managed array only inside
 * RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup, and the paired cleanup delegate zeroes those
 * buffers and frees unmanaged memory even when the main delegate throws. Most results are built
 * with ConvertToSecureString, which makes them read-only. WriteXml and ReadXml form a pair: one
 * writes the ANSI bytes as base64, the other decodes base64 as ISO-8859-1 characters.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace Intel.SBA.Common.Unsafe
{
    public static class SecurityUtilsUnsafe
    {
        public static SecureString GenerateRandomStrongPassword(int len)
        {
            //Implementation: Get pseudorandom number bytes from RNG, convert to alphanumeric string and output as SecureString
            RNGCryptoServiceProvider cryptoProvider = new RNGCryptoServiceProvider();
            SecureString password = new SecureString();
            // One byte per output character plus two per character group, one choosing a position
            // and one choosing a character from that group; for len 8 that is 8 + 4*2 = 16 bytes.
            byte[] randBuffer = new byte[len+(CharsGroupSizes.Length*2)];

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                // A single fill supplies every random choice; the cleanup delegate clears the
                // buffer afterwards.
                cryptoProvider.GetBytes(randBuffer);
                {
                    int index = 0;
                    for (index = 0; index < len; index++)
                    {
                        // A byte modulo AllChars.Length (90) picks the character, e.g. byte 200
                        // gives 200 % 90 = 20, which is 'K'.
                        password.AppendChar(AllChars[randBuffer[index] % AllChars.Length]);
                    }
                        
                    // Positions still free for the group overrides; removing each chosen one keeps
                    // the four overrides on distinct positions, so len must be at least 4 or
                    // positions.Count reaches 0 before the last group.
                    var positions = Enumerable.Range(0, len).ToList();
                        
                    int offset = 0;
                    foreach (var groupSize in CharsGroupSizes)
                    {
                        // offset walks AllChars in the order digits, uppercase, lowercase,
                        // symbols, matching CharsGroupSizes, so each group ends up with at least
                        // one character.
                        char[] chars = AllChars.Skip(offset).Take(groupSize).ToArray();
                        // index continues past the first len bytes, consuming the two extra bytes
                        // per group.
                        var pos = positions[randBuffer[index] % positions.Count];
                        positions.RemoveAt(randBuffer[index] % positions.Count);
                        index++;
                        password.SetAt(pos, chars[randBuffer[index]%groupSize]);
                        index++;
                        offset += groupSize;
                    }
                }
            },
            delegate
            {
                // Clear array buffer
                Array.Clear(randBuffer, 0, randBuffer.Length);
            }, null);
            return password;
        }

        /// <summary>
        /// Hashes a SecureString object using SHA256 and outputs to a base64 formatted SecureString. NIST approved.
        /// </summary>
        public static SecureString ComputeSHA256Hash(SecureString input)
        {
            return ComputeSHA256Hash(input, false);
        }

        public static SecureString ComputeSHA256HashLegacy(SecureString input)
        {
            return ComputeSHA256Hash(input, true);
        }

        /// <summary>
        /// legacy hashes one ANSI byte per character; otherwise the UTF-16 bytes, two per
        /// character, are hashed, so the two forms give different hashes for the same text.
        /// </summary>
        private static SecureString ComputeSHA256Hash(SecureString input, bool legacy)
        {
            SecureString result = new SecureString();
            SHA256 sha = new SHA256Cng(); // windows crypto => FIPS compliant

            int cnt = legacy ? input.Length : input.Length*2; 
            byte[] inputBytes = new byte[cnt];
            // SHA-256 gives 32 bytes, which base64-encodes to 44 characters.
            byte[] computeHashBytes = new byte[sha.HashSize/8];
            char[] base64Chars = new char[computeHashBytes.Length*2];
            IntPtr pstr = IntPtr.Zero;

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                pstr = legacy //unfortunate legacy support!
                    ? Marshal.SecureStringToGlobalAllocAnsi(input)
                    : Marshal.SecureStringToGlobalAllocUnicode(input);

                // Copies exactly cnt bytes, leaving out the terminator the allocation adds.
                Marshal.Copy(pstr, inputBytes, 0, inputBytes.Length);
                
                // These assignments replace the preallocated arrays, so the cleanup delegate
                // clears the hash and base64 arrays actually produced.
                computeHashBytes = sha.ComputeHash(inputBytes);
                base64Chars = Convert.ToBase64String(computeHashBytes).ToCharArray();
                result = ConvertToSecureString(base64Chars);                
            },
            delegate 
            {
                // Clear array buffers
                Array.Clear(inputBytes, 0, inputBytes.Length);
                Array.Clear(computeHashBytes, 0, computeHashBytes.Length);
                Array.Clear(base64Chars, 0, base64Chars.Length);

                // The ANSI or Unicode free must match how pstr was allocated.
                if (pstr != IntPtr.Zero)
                {
                    // Zeros the pointer and frees
                    if (legacy)
                        Marshal.ZeroFreeGlobalAllocAnsi(pstr);
                    else
                        Marshal.ZeroFreeGlobalAllocUnicode(pstr);
                }
            }, null);

            return result;
        }

        /// <summary>
        /// Encrypts a SecureString object using RSA with the specified public key. Returns the encrypted result as a byte array. NIST approved.
        /// </summary>
        public static byte[] EncryptSymmetricKeyWithPublicKey(SecureString input, RSAParameters publicKey)
        {
            // Null input gives null rather than an exception.
            if (input == null)
                return null;

            // UTF-16 takes two bytes per character, which DecryptSymmetricKeyWithRsa reverses with
            // Encoding.Unicode.
            byte[] inputBytes = new byte[input.Length * 2];
            IntPtr pstr = IntPtr.Zero;
            byte[] output = null;

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                // The unmanaged copy is zeroed and freed and inputBytes cleared in cleanup, so the
                // plaintext does not linger in either.
                pstr = Marshal.SecureStringToGlobalAllocUnicode(input);
                Marshal.Copy(pstr, inputBytes, 0, inputBytes.Length);

                using (var rsa = new RSACryptoServiceProvider())
                {
                    rsa.ImportParameters(publicKey);
                    // The true argument selects OAEP padding; decryption must use the same.
                    output = rsa.Encrypt(inputBytes, true);
                }
            },
            delegate
            {
                // Clear array buffer
                Array.Clear(inputBytes, 0, inputBytes.Length);

                if (pstr != IntPtr.Zero)
                    Marshal.ZeroFreeGlobalAllocUnicode(pstr);
            }, null);

            return output;
        }

        /// <summary>
        /// Decrypts a byte array to a SecureString using RSA and the specified private key. NIST approved.
        /// </summary>
        public static SecureString DecryptSymmetricKeyWithRsa(byte[] input, RSACryptoServiceProvider rsa)
        {
            if (input == null)
                return null;

            SecureString decrypted = new SecureString();
            // Start as null so the cleanup delegate can tell whether decryption got far enough to
            // create them.
            byte[] decryptedPassword = null;
            char[] chars = null;

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                // rsa must hold the private key matching the public key used to encrypt.
                decryptedPassword = rsa.Decrypt(input, true);
                chars = Encoding.Unicode.GetChars(decryptedPassword);
                decrypted = ConvertToSecureString(chars);
            },
            delegate
            {
                // Clear array buffers
                if (decryptedPassword != null)
                    Array.Clear(decryptedPassword, 0, decryptedPassword.Length);

                if (chars != null)
                    Array.Clear(chars, 0, chars.Length);
            }, null);

            return decrypted;
        }

        /// <summary>
        /// Character pool for generated passwords: 10 digits, 26 uppercase, 26 lowercase and 28
        /// symbols, 90 in all, in the order CharsGroupSizes describes.
        /// </summary>
        private static readonly char[] AllChars = new[] {
                         '0', '1', '2', '3', '4', '5', '6', '7', '8', '9',                                          //numbers
					  'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z',  //uppercase
					  'a', 'b', 'c', 'd', 'e', 'f', 'g', 'h', 'i', 'j', 'k', 'l', 'm', 'n', 'o', 'p', 'q', 'r', 's', 't', 'u', 'v', 'w', 'x', 'y', 'z',  //lowercase
					  '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '-', '+', '=', '[', ']', '{', '}', '\\', '|', ';', '\'', '`', '<', '>', '.', '/', '?' }; //Garbage
        /// <summary>
        /// Must sum to AllChars.Length and follow its group order, since
        /// GenerateRandomStrongPassword slices AllChars by these sizes.
        /// </summary>
        private static readonly int[] CharsGroupSizes = new[] {10, 26, 26, 28};

        /// <summary>
        /// A convenience extension method that converts an array of characters to a SecureString object.
        /// </summary>
        public static SecureString ConvertToSecureString(this char[] input)
        {
            SecureString ss = new SecureString();

            foreach (char c in input)
                ss.AppendChar(c);

            // Read-only so holders cannot append to or change the result.
            ss.MakeReadOnly();
            return ss;
        }

        /// <summary>
        /// Writes the value of a SecureString object as XML to an XmlWriter.
        /// </summary>
        public static void WriteXml(SecureString input, XmlWriter writer)
        {
            // A null value is written as empty element text.
            if (input == null)
            {
                writer.WriteString("");
                return;
            }

            // One ANSI byte per character; e.g. 'ab' becomes 0x61 0x62 and is written as 'YWI='.
            byte[] inputBytes = new byte[input.Length];
            char[] base64Chars = new char[inputBytes.Length*2];
            IntPtr pstr = IntPtr.Zero;

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                // Encoding is compatible with ASCII, Latin1
                pstr = Marshal.SecureStringToGlobalAllocAnsi(input);

                Marshal.Copy(pstr, inputBytes, 0, inputBytes.Length);

                base64Chars = Convert.ToBase64String(inputBytes).ToCharArray();

                writer.WriteChars(base64Chars, 0, base64Chars.Length);
            },
            delegate
            {
                // We need to clear the char arrays on exit as they are passwords
                Array.Clear(inputBytes, 0, inputBytes.Length);
                Array.Clear(base64Chars, 0, base64Chars.Length);
                
                if (pstr != IntPtr.Zero)
                    Marshal.ZeroFreeGlobalAllocAnsi(pstr);
            }, null);
        }

        /// <summary>
        /// Reads the current XmlReader position for the base64 formatted string of a SecureString wrapper object.
        /// </summary>
        public static SecureString ReadXml(XmlReader reader)
        {
            // Without a value the reader is left where it is and null is returned; otherwise it is
            // advanced past the value after decoding.
            if (!reader.HasValue)
                return null;

            byte[] passwordBytes = null;
            char[] passwordChars = null;
            SecureString ret = null;
            GCHandle gchPasswordBytes = new GCHandle(), gchPasswordChars = new GCHandle();

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                RuntimeHelpers.PrepareConstrainedRegions();
                
                passwordBytes = Convert.FromBase64String(reader.Value);

                // initialize a pinned byte array that will hold the bytes of the secure string
                try
                {
                    // Set the beginning of the constrained execution region
                }
                finally
                {
                    // Allocating the pin in the finally of a constrained region keeps an
                    // asynchronous abort from landing between allocation and assignment, so the
                    // cleanup delegate sees any handle that was allocated.
                    gchPasswordBytes = GCHandle.Alloc(passwordBytes, GCHandleType.Pinned);
                }

                // ISO-8859-1 maps each byte to the character of the same code, matching the
                // one-byte-per-character form WriteXml emits for ASCII text.
                passwordChars = Encoding.GetEncoding("iso-8859-1").GetChars(passwordBytes);
                
                // initialize a pinned string array that will hold the SecureString chars contents
                try
                {
                    // Set the beginning of the constrained execution region
                }
                finally
                {
                    // Pinned like the bytes so the collector cannot move the characters before
                    // cleanup zeroes them.
                    gchPasswordChars = GCHandle.Alloc(passwordChars, GCHandleType.Pinned);
                }

                unsafe
                {
                    fixed (char* charStr = passwordChars)
                    {
                        // The SecureString constructor copies the pinned characters, so clearing
                        // the arrays in cleanup leaves ret intact.
                        ret = new SecureString(charStr, passwordChars.Length);
                    }
                }
            },
            delegate
            {
                // Clear the buffers for security
                if (passwordBytes != null)
                    Array.Clear(passwordBytes, 0, passwordBytes.Length);
                if (passwordChars != null)
                    Array.Clear(passwordChars, 0, passwordChars.Length);

                // Pins are released only after clearing, so the arrays are zeroed in place.
                if (gchPasswordBytes.IsAllocated)
                    gchPasswordBytes.Free();

                if (gchPasswordChars.IsAllocated)
                    gchPasswordChars.Free();
            }, null);

            reader.Read();
            return ret;
        }

        /// <summary>
        /// Checks if two SecureString objects hold the same characters
        /// </summary>
        public static unsafe bool SecureStringEqual(SecureString s1, SecureString s2)
        {
            // Null arguments throw, unlike most helpers here that return a default.
            if (s1 == null)
                throw new ArgumentNullException("s1");
            if (s2 == null)
                throw new ArgumentNullException("s2");

            // Differing lengths return false without copying either secret.
            if (s1.Length != s2.Length)
                return false;

            IntPtr bstr1 = IntPtr.Zero;
            IntPtr bstr2 = IntPtr.Zero;
            bool eq = true;
            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                bstr1 = Marshal.SecureStringToBSTR(s1);
                bstr2 = Marshal.SecureStringToBSTR(s2);
              
                // Lengths are equal, so both BSTRs end together; the loop stops at the first null
                // character in either or at the first mismatch, and eq stays true if none is
                // found.
                for (char* c1 = (char*)bstr1.ToPointer(), c2 = (char*)bstr2.ToPointer(); *c1 != 0 && *c2 != 0; c1 += 1, c2 += 1)
                {
                    if (*c1 != *c2)
                    {
                        eq = false;
                        break;
                    }
                }
            },
            delegate
            {
                // Each BSTR is zeroed before being freed, and one that was never created is
                // skipped.
                if (bstr1 != IntPtr.Zero) 
                    Marshal.ZeroFreeBSTR(bstr1);
                if (bstr2 != IntPtr.Zero) 
                    Marshal.ZeroFreeBSTR(bstr2);
            }, null);

            return eq;
        }

        /// <summary>
        /// Checks that a SecureString meets the password complexity rules
        /// </summary>
        public static unsafe bool SecurePasswordCheck(SecureString passwordToCheck)
        {
            // A null password fails the check.
            if (passwordToCheck == null)
                return false;

            IntPtr passPtr = IntPtr.Zero;
            bool ok = false;

            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                passPtr = Marshal.SecureStringToBSTR(passwordToCheck);
                if (passPtr == IntPtr.Zero)
                {
                    ok = false;
                    return;
                }

                bool containsNumbers = false, containsSymbols = false,
                    containsUpper = false, containsLower = false;
                
                int len = 0;

                // Each character sets at most one flag; digits are tested first, then case, then
                // the symbol list, and anything else, such as a space, counts only toward len.
                for (char* utfStr = (char*) passPtr.ToPointer(); *utfStr != 0; utfStr++, len++)
                {
                    if (char.IsDigit(*utfStr))
                    {
                        containsNumbers = true;
                    }
                    else if (char.IsUpper(*utfStr))
                    {
                        containsUpper = true;
                    }
                    else if (char.IsLower(*utfStr))
                    {
                        containsLower = true;
                    }
                    else if ("[~!@#$%^&*()-+=\\[\\]{}\\\\|;'`<>./?]".IndexOf(*utfStr) >= 0)
                    {
                        containsSymbols = true;
                    }
                }

                // All four classes and at least eight characters are required; e.g. 'Passw0rd!'
                // has nine characters with upper, lower, digit and '!' and passes, while
                // 'password1!' fails for lack of an uppercase letter.
                ok = containsNumbers && containsSymbols && containsUpper && containsLower && len >= 8;
            },
            delegate
            {
                if (passPtr != IntPtr.Zero)
                    Marshal.ZeroFreeBSTR(passPtr);
            }, null);

            return ok;
        }
    }
}
