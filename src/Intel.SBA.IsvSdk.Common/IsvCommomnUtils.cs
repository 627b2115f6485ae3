/*
 * Static conversion helpers with no shared state: UTF-8 string and byte round trips, and copying
 * text into and out of SecureString. ApplicationRegistrationInfo uses the SecureString extensions
 * for its token. The last helper parses a 25-character DMTF datetime string into machine-local
 * time.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Intel.SBA.IsvSdk.Common
{
    public static class IsvCommomnUtils
    {
        /// <summary>
        /// Pairs with ByteArrayToStr for a UTF-8 round trip.
        /// </summary>
        public static Byte[] StrToByteArray(String str)
        {
            return new UTF8Encoding().GetBytes(str);
        }

        public static String ByteArrayToStr(Byte[] bytes)
        {
            return new UTF8Encoding().GetString(bytes);
        }

        /// <summary>
        /// Copies the secret into an unmanaged Unicode buffer and then into a managed string. The
        /// finally block zeroes and frees that buffer even if the copy throws.
        /// </summary>
        public static string SecureStringToString(this SecureString secureString)
        {
            var ptr = IntPtr.Zero;
            try
            {
                ptr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        /// <summary>
        /// Goes through an intermediate managed string from SecureStringToString.
        /// </summary>
        public static Char[] SecureStringToCharArray(this SecureString secureString)
        {
            return SecureStringToString(secureString).ToCharArray();
        }

        public static SecureString StringToSecureString(this String str)
        {
            // Null strings convert to null SecureString
            if (str == null) return null;
            var secureString = new SecureString();
            foreach (char c in str)
            {
                secureString.AppendChar(c);
            }
            // Locks the result so callers cannot append to or change it.
            secureString.MakeReadOnly();
            return secureString;
        }

        /// <summary>
        /// Turns yyyymmddHHMMSS.mmmmmm plus a sign and three offset digits into a DateTime. Any
        /// field made of asterisks keeps the DateTime.MinValue part: year 1, month 1, day 1,
        /// midnight. Failed number parsing and negative fields are rethrown as
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static System.DateTime ToDateTime( string dmtfDate )
        {
            System.DateTime datetime = System.DateTime.MinValue;
            int year = datetime.Year;
            int month = datetime.Month;
            int day = datetime.Day;
            int hour = datetime.Hour;
            int minute = datetime.Minute;
            int second = datetime.Second;
            long ticks = 0;
            string dmtf = dmtfDate;
            System.DateTime tempTime = System.DateTime.MinValue;
            string tempString = string.Empty;

            if (dmtf == null)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (dmtf.Length == 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            if (dmtf.Length != 25)
            {
                throw new ArgumentOutOfRangeException();
            }
            try
            {
                tempString = dmtf.Substring(0, 4);
                if ("****" != tempString)
                {
                    year = int.Parse(tempString);
                }
                tempString = dmtf.Substring(4, 2);
                if ("**" != tempString)
                {
                    month = int.Parse(tempString);
                }
                tempString = dmtf.Substring(6, 2);
                if ("**" != tempString)
                {
                    day = int.Parse(tempString);
                }
                tempString = dmtf.Substring(8, 2);
                if ("**" != tempString)
                {
                    hour = int.Parse(tempString);
                }
                tempString = dmtf.Substring(10, 2);
                if ("**" != tempString)
                {
                    minute = int.Parse(tempString);
                }
                tempString = dmtf.Substring(12, 2);
                if ("**" != tempString)
                {
                    second = int.Parse(tempString);
                }
                // Skips the character at index 14 and reads the six microsecond digits.
                tempString = dmtf.Substring(15, 6);
                if ("******" != tempString)
                {
                    // TicksPerMillisecond / 1000 is 10 ticks per microsecond, so 123456
                    // microseconds become 1234560 ticks.
                    ticks = (long.Parse(tempString) * ((long)(System.TimeSpan.TicksPerMillisecond / 1000)));
                }
                // This throw sits inside the try, so the catch below rewraps it with its own
                // message.
                if (((((year < 0) || (month < 0)) || ((day < 0) || (hour < 0))) || (((minute < 0) || (minute < 0)) || ((second < 0) || (ticks < 0)))))
                {
                    throw new ArgumentOutOfRangeException();
                }
            }
            catch (System.Exception e)
            {
                throw new ArgumentOutOfRangeException(null, e.Message);
            }
            // Sits outside the try, so an impossible value such as month 13 throws from the
            // DateTime constructor directly.
            tempTime = new System.DateTime( year, month, day, hour, minute, second, 0 );
            tempTime = tempTime.AddTicks( ticks );

            // Get local time difference
            System.TimeSpan ts = System.TimeZone.CurrentTimeZone.GetUtcOffset(tempTime);
            int UTCTimeInMinute = 0;
            int CurrentTimeInMinute = 0;
            long timeBase = ts.Ticks / System.TimeSpan.TicksPerMinute;

            // Three asterisks mean no offset is given, and the time is returned unshifted.
            tempString = dmtf.Substring(22, 3);
            if (tempString != "***")
            {
                // Takes four characters so the sign at index 21 is parsed with the minutes.
                tempString = dmtf.Substring(21, 4);
                try
                {
                    UTCTimeInMinute = int.Parse(tempString);
                }
                catch (System.Exception e)
                {
                    throw new ArgumentOutOfRangeException(null, e.Message);
                }
                // Shifts the time from the string's UTC offset to the local one. With a local
                // offset of +120 minutes and +060 in the string, 60 minutes are added.
                CurrentTimeInMinute = (int)(timeBase - UTCTimeInMinute);
                tempTime = tempTime.AddMinutes( CurrentTimeInMinute );
            }
            return tempTime;
        }
    }
}
