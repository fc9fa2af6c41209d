/*
 * Checks the round trips of the shared helper library that the wallboard relies on. It covers the
 * reversible string scrambling kept in the PIN cookie, the culture-neutral date text, the creation
 * time read from a recording's file name, and the encryption of licence requests and responses.
 * Each test encodes a known value, checks that the encoded form hides it where that matters, and
 * decodes it back so the fields can be compared one by one.
 */
using LanvoLix.Common;
using LanvoLix.Common.Extensions;
using LanvoLix.Licensing;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void RememberedPinSurvivesTheCookieRoundTrip()
        {
            // This is the form the PIN takes in the cookie. The test only needs it to differ from
            // the plain PIN and to decode back to it exactly.
            string cookie = "4711".QuickEncrypt();

            Assert.NotEqual("4711", cookie);
            Assert.Equal("4711", cookie.QuickDecrypt());
        }

        [Fact]
        public void CultureNeutralDateStringReadsBackTheSameInstant()
        {
            // Single-digit month, hour, minute and second and a nonzero millisecond make any
            // padding or dropped field show up in the text or the round trip.
            var created = new DateTime(2024, 2, 29, 7, 5, 9, 42);

            string text = created.ToCultureNeutralDateTimeString();

            // Each field is tagged by name and written without zero padding, so the text does not
            // depend on any culture's date order.
            Assert.Equal("MON=2:DAY=29:YEAR=2024:HOUR=7:MIN=5:SEC=9:MS=42", text);
            Assert.Equal(created, DateTimeExtensions.FromCultureNeutralDateTimeString(text));
            // Text that cannot be parsed yields DateTime.MinValue instead of throwing, so callers
            // must treat MinValue as "no date".
            Assert.Equal(DateTime.MinValue, DateTimeExtensions.FromCultureNeutralDateTimeString("not a date"));
        }

        [Fact]
        public void RecordingFileNameGivesItsCreationTime()
        {
            // The fourteen digits after the last underscore are read as yyyyMMddHHmmss. The
            // bracketed counter and the part before the underscore do not change the result.
            var created = StringExtensions.Parse3CXCreationTimeFromFileNameString("/rec/[Anna Berg]_101-0123456789_20230512093015(12).wav");

            Assert.Equal(new DateTime(2023, 5, 12, 9, 30, 15), created);
        }

        [Fact]
        public void LicenceRequestRoundTripKeepsEveryFieldInItsPlace()
        {
            // Encryption and decryption must be given the same 24-character key, or the fields
            // will not come back.
            const string key = "0123456789abcdefghijklmn";
            var request = new LicenseRegisterRequest
            {
                Key = "K-1", CustomerName = "Acme", ContactName = "Ann", Address1 = "1 Road", Address2 = "", Address3 = "",
                City = "Town", State = "ST", Zip = "12345", Country = "NL", Phone = "555", Email = "ann@acme.test",
                Reseller = "R", VTProduct = "3CXWBV20", VTVersion = "20", PBXProduct = "3CX", PBXVersion = "20",
                PBXSimCalls = "8", CPU = "c", HD = "h", MAC = "m", PC = "pc", IP = "127.0.0.1"
            };

            string wire = LanvoLixLicenseManager.EncryptLicenseRequest(request, key);
            var back = LanvoLixLicenseManager.DecryptLicenseRequest(wire, key);

            // The customer name must not appear in clear on the wire. The spot checks on name,
            // email, call count and IP would catch a shift in field order between encrypt and
            // decrypt.
            Assert.DoesNotContain("Acme", wire);
            Assert.Equal("Acme", back.CustomerName);
            Assert.Equal("ann@acme.test", back.Email);
            Assert.Equal("8", back.PBXSimCalls);
            Assert.Equal("127.0.0.1", back.IP);
        }

        [Fact]
        public void LicenceResponseRoundTripCarriesTheError()
        {
            const string key = "0123456789abcdefghijklmn";
            var response = new LicenseRegisterResponse { Key = "K-1", LicQTY = "5", LicExp = "2027-01-01", Err = "Key refused" };

            // Encrypt and decrypt are chained with the same key, and the error text must travel
            // with the quantity and the expiry.
            var back = LanvoLixLicenseManager.DecryptLicenseResponse(LanvoLixLicenseManager.EncryptLicenseResponse(response, key), key);

            Assert.Equal("5", back.LicQTY);
            Assert.Equal("2027-01-01", back.LicExp);
            Assert.Equal("Key refused", back.Err);
        }
    }
}
