/*
 * Rates password strength in two ways and checks a few related rules. CalculatePasswordStrength
 * estimates a brute-force search: the sizes of the character classes present are summed into a
 * diversity, raised to the power of the length, divided by a guess rate to give seconds, and that
 * time is bucketed against BreakTime into a PasswordStrengths value. That score is stored in
 * _passwordStrength, which CheckRemediationAnswersStrength later compares the answers' score
 * against, so the password must be rated first. CalculateStrength instead counts simple length and
 * character-class rules, and CheckSuspiciousPassword flags input made only of spaces.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Text.RegularExpressions;

namespace Intel.SBA.Common.Unsafe
{
    /// <summary>
    /// Glossary of Password Strengths
    /// </summary>
    public enum PasswordStrengths
    {
        Weak,
        WeakMedium,
        MediumWeak,
        Medium,
        MediumStrong,
        StrongMedium,
        Strong
    }

    /// <summary>
    /// This class handles everything pertaining to secure passwords
    /// </summary>
    public static class PasswordProtection
    {
        /// <summary>
        /// Durations in seconds; a month is taken as four weeks and a year as twelve such months
        /// (48 weeks), and Decade, Century and Millenium are each ten times the unit before.
        /// </summary>
        private enum Times : long
        {
            Second = 1,
            Minute = 60,
            Hour = 3600,
            Day = 86400,
            Week = 604800,
            Month = 2419200,
            Year = 29030400,
            Decade = 290304000,
            Century = 2903040000,
            Millenium = 29030400000
        }

        private const int NoHwTrysPerSecond = 100000;
        /// <summary>
        /// Guesses per second assumed by CalculateBreakTime to turn a search-space size into
        /// seconds.
        /// </summary>
        private const int TrysPerSecond = 100000;

        /// <summary>
        /// Character-class sizes added into the diversity, which acts as the alphabet size of the
        /// search space.
        /// </summary>
        private const int Spaces = 1;
        private const int Numerals = 10;
        private const int Lowercase = 26;
        private const int Uppercase = 26;
        private const int Symbols = 33;

        /// <summary>
        /// All the break times corresponding to the different passwordStrengths.
        /// </summary>
        private static readonly long[] BreakTime =
        {
            (long) Times.Hour, 2*(long) Times.Day, 4*(long) Times.Week,
            48*(long) Times.Week, (long) Times.Decade, (long) Times.Millenium
        };

        /// <summary>
        /// Last score from CalculatePasswordStrength, shared by every caller of this static class;
        /// it stays 0 until that method runs, so CheckRemediationAnswersStrength accepts any
        /// answers before then.
        /// </summary>
        private static int _passwordStrength = 0;

        public static PasswordStrengths CalculatePasswordStrength(SecureString password)
        {
            int nDiversity = CalculateDiversity(password);
            double nComplexity = CalculateComplexity(password.Length, nDiversity);
            // Example: eight characters with upper, lower and digits give diversity 62, so 62^8 is
            // about 2.18e14 guesses, about 2.18e9 seconds at 100000 per second; that exceeds a
            // Decade but not a Millenium, so the scale is 5, StrongMedium.
            double nBreakTime = CalculateBreakTime(nComplexity);

            _passwordStrength = CalculateStrengthScale(nBreakTime);
            return (PasswordStrengths) _passwordStrength;
        }

        public static bool CheckRemediationAnswersStrength(string answer1, string answer2, string answer3)
        {
            // The three answers are rated as one concatenated string, so their combined length and
            // character classes count; a null answer concatenates as empty.
            string allAnswers = answer1 + answer2 + answer3;
            int nDiversity = CalculateDiversity(allAnswers);
            double nComplexity = CalculateComplexity(allAnswers.Length, nDiversity);
            double nBreakTime = CalculateBreakTime(nComplexity);

            int nStrengthScale = CalculateStrengthScale(nBreakTime);

            // Answers pass when they score at least as high as the last rated password.
            if (nStrengthScale < _passwordStrength)
                return false;

            return true;
        }

        /// <summary>
        /// Return the diversity rating for given password
        /// </summary>
        private static int CalculateDiversity(SecureString passwordToCheck)
        {
            int diversity = 0;

            if (passwordToCheck == null)
                return 0;

            IntPtr passPtr = IntPtr.Zero;
            // The password is copied to an unmanaged BSTR only inside the guaranteed-cleanup
            // region, and the cleanup delegate zeroes and frees it even if the scan throws.
            RuntimeHelpers.ExecuteCodeWithGuaranteedCleanup(delegate
            {
                passPtr = Marshal.SecureStringToBSTR(passwordToCheck);
                if (passPtr == IntPtr.Zero) { diversity = 0; return; }

                bool containsNumbers = false, containsSymbols = false,
                    containsUpper = false, containsLower = false, containsSpace = false;

                int len = 0;
                unsafe
                {
                    // Walks the UTF-16 characters up to the terminating null; each character sets
                    // at most one flag, and characters in no class add nothing.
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
                        else if (*utfStr == ' ')
                        {
                            containsSpace = true;
                        }
                        else if (".,;:<>{}[]`!@#$%^&*()-_=+-*/".IndexOf(*utfStr) >= 0)
                        {
                            containsSymbols = true;
                        }
                    }
                }

                // Each class counts once however many of its characters appear, e.g. 'aB3' gives
                // 26 + 26 + 10 = 62.
                if (containsUpper) diversity += Uppercase;
                if (containsLower) diversity += Lowercase;
                if (containsSpace) diversity += Spaces;
                if (containsNumbers) diversity += Numerals;
                if (containsSymbols) diversity += Symbols;
            },
            delegate
            {
                if (passPtr != IntPtr.Zero) Marshal.ZeroFreeBSTR(passPtr);
            }, null);

            return diversity;
        }

        /// <summary>
        /// Same classes as the SecureString overload but matched by Unicode categories, so any
        /// space separator, other number forms and any punctuation or symbol category also count.
        /// </summary>
        private static int CalculateDiversity(string str)
        {
            int diversity = 0;


            // Any letter that is not uppercase, including letters without case, adds the lowercase
            // size.
            if (HasLowerLetter(str))
            {
                diversity += Lowercase;
            }

            if (Regex.Match(str, @"[\p{Lu}]").Success)
            {
                diversity += Uppercase;
            }

            if (Regex.Match(str, @"[\p{Zs}]").Success)
            {
                diversity += Spaces;
            }

            if (Regex.Match(str, @"[\p{Nd}\p{No}]").Success)
            {
                diversity += Numerals;
            }

            if (Regex.Match(str, @"[\p{P}\p{S}]").Success)
            {
                diversity += Symbols;
            }

            return diversity;
        }

        private static bool HasLowerLetter(string str)
        {
           foreach (char c in str)
            {
                if (Char.IsLetter(c) && !Char.IsUpper(c))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Calculate the character complexity from its length and it's diveristy
        /// </summary>
        private static double CalculateComplexity(int nLength, int nDiversity)
        {
            // With diversity 0 the result is 0 for any positive length, and Math.Pow(0, 0) is 1
            // for an empty input; both land in the Weak bucket.
            return Math.Pow(nDiversity, nLength);
        }

        /// <summary>
        /// Calculate the break time from the complexity
        /// </summary>
        private static double CalculateBreakTime(double nComplexity)
        {
            return nComplexity / TrysPerSecond;
        }

        /// <summary>
        /// Calculate the strengh scale from the break time
        /// </summary>
        private static int CalculateStrengthScale(double nBreakTime)
        {
            // Returns the index of the first threshold the break time does not exceed, so a time
            // above every entry yields BreakTime.Length, 6, which maps to Strong.
            int i = 0;
            for (; i < BreakTime.Length; i++)
            {
                if (nBreakTime <= BreakTime[i])
                    break;
            }
            return i;
        }

        public static PasswordStrengths CalculateStrength(string password)
        {
            if (String.IsNullOrEmpty(password))
                return PasswordStrengths.Weak;
  
            // Null, empty and up-to-four-character inputs return early with fixed ratings.
            if (password.Length <= 4)
                return PasswordStrengths.WeakMedium;

            // Each rule met adds one, for at most six, and the count is cast straight to the enum;
            // e.g. 'Password1!' has length 10, a digit, lower, upper and '!', giving 5,
            // StrongMedium, while a five-character password matching no rule gives 0, Weak.
            int count = 0;

            //length
            if (password.Length >= 8)
                count++;
            if (password.Length >= 12)
                count++;

            //digit
            if (Regex.IsMatch(password, @"\d"))
                count++;

            //lower case
            if (Regex.IsMatch(password, @"[a-z]"))
                count++;

            //upper case
            if (Regex.IsMatch(password, @"[A-Z]"))
                count++;

            //special case
            if (Regex.IsMatch(password, @"[!,@,#,$,%,^,&,*,?,_,~,\-,(,)]"))
                count++;

            return (PasswordStrengths) count;
        }

        public static bool CheckSuspiciousPassword(SecureString input)
        {
            if (input == null || input.Length == 0)
                return false;

            // Builds a string of spaces as long as the input and compares the two, so the result
            // is true only when every character is a space.
            using (SecureString spaces = new SecureString())
            {
                for (int i = 0, len = input.Length; i < len; i++)
                {
                    spaces.AppendChar(' ');
                }
                
                spaces.MakeReadOnly();

                return SecurityUtilsUnsafe.SecureStringEqual(input, spaces);
            }
        }
    }
}
