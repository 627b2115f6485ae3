/*
 * Runs helpers from the SBA common and ISV SDK libraries in-process: platform and build
 * conditions, a registry version check, dictionary XML serialization, password generation,
 * comparison and strength rating, and SecureString storage in XML. Secure is the one shared
 * helper; it turns a literal into a SecureString for the calls that need one. The last test rates
 * a password first and then checks answers against it.
 */
using System;
using System.IO;
using System.Security;
using System.Text;
using System.Xml;
using Intel.SBA.Common;
using Intel.SBA.Common.Unsafe;
using Intel.SBA.IsvSdk.Common;
using Microsoft.Win32;
using Xunit;

namespace IntelSBA.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Copies each character into a new SecureString, which stays writable and undisposed,
        /// because the library calls under test take SecureString, not string.
        /// </summary>
        internal static SecureString Secure(string text)
        {
            var result = new SecureString();
            foreach (char c in text)
            {
                result.AppendChar(c);
            }
            return result;
        }

        [Fact]
        public void PlatformIsSbtWithOnlyItsFirmwareFeature()
        {
            IPlatformFeatureManager manager = PlatformFeatureManager.Instance;
            Assert.Equal(Platform.Sbt, manager.MyPlatform);
            Assert.True(manager.HasFeature(PlatformFeature.SbtFw));
            Assert.False(manager.HasFeature(PlatformFeature.ConnectedStandby));
        }

        [Fact]
        public void BuildIsNeitherExpiredNorPreProduction()
        {
            Assert.False(Conditions.IsExpired());
            Assert.False(Conditions.IsPreProduction);
        }

        [Fact]
        public void FindServiceRegistryComparesTheKeysValue()
        {
            // A null name in SetValue writes the key's default (unnamed) value. The four calls
            // then cover an equal version, a different version, a key that does not exist and an
            // empty version.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\IntelSbaTests"))
            {
                key.SetValue(null, "1.2");
            }
            Assert.True(Conditions.FindServiceRegistry(@"Software\IntelSbaTests", "1.2"));
            Assert.False(Conditions.FindServiceRegistry(@"Software\IntelSbaTests", "2.0"));
            Assert.False(Conditions.FindServiceRegistry(@"Software\IntelSbaMissing", "1.2"));
            Assert.False(Conditions.FindServiceRegistry(@"Software\IntelSbaTests", ""));
        }

        [Fact]
        public void SerializerRoundTripsIsvContracts()
        {
            var data = new XmlSerializableDictionary<string, string> { { "a", "1" }, { "b", "2" } };
            string xml = Serializer.SerializeObject(data);
            var back = (XmlSerializableDictionary<string, string>)Serializer.DeserializeObject(xml, data.GetType());
            Assert.Equal("2", back["b"]);
            Assert.Equal(2, back.Count);
        }

        [Fact]
        public void SerializerRefusesADocumentType()
        {
            // The payload declares an internal entity in a DOCTYPE. Any exception type passes, so
            // the test does not pin how the refusal is reported.
            string xml = "<!DOCTYPE x [<!ENTITY e \"v\">]><XmlSerializableDictionaryOfStringString/>";
            Assert.ThrowsAny<Exception>(() => Serializer.DeserializeObject(xml, typeof(XmlSerializableDictionary<string, string>)));
        }

        [Fact]
        public void IsvSdkCallIsRefusedWithoutTheSignedSdk()
        {
            Assert.ThrowsAny<Exception>(() => new IsvSdk().GetApplicationsStatus());
        }

        [Fact]
        public void RandomStrongPasswordPassesThePolicyAndCompares()
        {
            // A generated 16-character password must keep its length and pass SecurePasswordCheck,
            // while the all-lowercase 'password' must fail it. SecureStringEqual is checked on
            // equal content and on unequal content of the same length.
            SecureString password = SecurityUtilsUnsafe.GenerateRandomStrongPassword(16);
            Assert.Equal(16, password.Length);
            Assert.True(SecurityUtilsUnsafe.SecurePasswordCheck(password));
            Assert.True(SecurityUtilsUnsafe.SecureStringEqual(Secure("Passw0rd!"), Secure("Passw0rd!")));
            Assert.False(SecurityUtilsUnsafe.SecureStringEqual(Secure("aaaa"), Secure("bbbb")));
            Assert.False(SecurityUtilsUnsafe.SecurePasswordCheck(Secure("password")));
        }

        [Fact]
        public void SecureStringRoundTripsThroughXml()
        {
            // The second password uses ä and ö, which are in Latin-1, so it still maps to one byte
            // per character.
            foreach (string password in new[] { "Passw0rd!", "P\u00e4ssw\u00f6rd!" })
            {
                var text = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    writer.WriteStartElement("p");
                    SecurityUtilsUnsafe.WriteXml(Secure(password), writer);
                    writer.WriteEndElement();
                }
                // WriteXml stores one Latin1 byte per character (their ANSI form on a Western Windows)
                Assert.Contains(Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(password)), text.ToString());
                using (XmlReader reader = XmlReader.Create(new StringReader(text.ToString())))
                {
                    // MoveToContent lands on <p>, and Read steps to its first child, which is
                    // where ReadXml starts on what WriteXml wrote.
                    reader.MoveToContent();
                    reader.Read();
                    SecureString back = SecurityUtilsUnsafe.ReadXml(reader);
                    Assert.True(SecurityUtilsUnsafe.SecureStringEqual(Secure(password), back));
                }
            }
        }

        [Fact]
        public void PasswordStrengthRisesWithDiversityAndLength()
        {
            // Expected ratings: three lowercase letters are Weak; fourteen characters mixing
            // cases, a digit and symbols are Strong; an empty string is Weak; four lowercase
            // letters are WeakMedium. Four spaces count as suspicious.
            Assert.Equal(PasswordStrengths.Weak, PasswordProtection.CalculatePasswordStrength(Secure("abc")));
            Assert.Equal(PasswordStrengths.Strong, PasswordProtection.CalculatePasswordStrength(Secure("Abcdefgh1!xyz#")));
            Assert.Equal(PasswordStrengths.Weak, PasswordProtection.CalculateStrength(""));
            Assert.Equal(PasswordStrengths.WeakMedium, PasswordProtection.CalculateStrength("abcd"));
            Assert.True(PasswordProtection.CheckSuspiciousPassword(Secure("    ")));
        }

        [Fact]
        public void DashCountsAsASpecialCharacter()
        {
            // The two eight-character passwords differ only in their last symbol, so they rate the
            // same only if '-' counts as special like '!'.
            Assert.Equal(PasswordProtection.CalculateStrength("abcdefg!"), PasswordProtection.CalculateStrength("abcdefg-"));
        }

        [Fact]
        public void RemediationAnswersMustBeAsStrongAsThePassword()
        {
            // The result is discarded. By the test's name, the answers below are judged against
            // this password's strength, so this call must come first.
            PasswordProtection.CalculatePasswordStrength(Secure("Abcdefgh1!xyz#"));
            Assert.False(PasswordProtection.CheckRemediationAnswersStrength("a", "b", "c"));
            Assert.True(PasswordProtection.CheckRemediationAnswersStrength("Abcdefgh1!", "xyz#Qrst9", "Uvw$2klmn"));
        }
    }
}
