/*
 * Drives the License page's registration form from input to refusal. Each field is filled by its
 * element id, the form is submitted, and the page must reach its failure state with the refusal
 * text from the key manager. The test then takes the request that the key manager logged in
 * StandIns.Output and decrypts it with the manager's key. Each form field and each value the page
 * adds itself must sit in its expected request property.
 */
using _BRIVOLIA_Competitive_Wallboard.Pages;
using Bunit;
using LanvoLixLicenseManager = LanvoLix.Licensing.LanvoLixLicenseManager;
using Xunit;

namespace BRIVOLIACompetitiveWallboard.Tests
{
    /// <summary>Registration from the License page, through the key manager client, against the key manager stand-in (which refuses).</summary>
    [Collection("stand-ins")]
    public class LicenseTests
    {
        /// <summary>
        /// Shared by every class in the xUnit collection, so those classes never run their tests in
        /// parallel against it.
        /// </summary>
        private readonly StandIns standIns;

        public LicenseTests(StandIns standIns) => this.standIns = standIns;

        [Fact]
        public async Task RegistrationEndsInTheFailureStateWithTheRefusalAndSendsTheFormInTheManagersFormat()
        {
            using var context = new PageContext(standIns, await standIns.StartedListenerAsync());
            var page = context.Render<License>();
            var form = new Dictionary<string, string>
            {
                ["Key"] = "WB-TEST-0001", ["CustName"] = "Acme Calls", ["ContactName"] = "Ann Smith", ["Address1"] = "1 Main Street",
                ["Address2"] = "Floor 2", ["Address3"] = "", ["City"] = "Springfield", ["State"] = "IL", ["ZipCode"] = "62701",
                ["Country"] = "US", ["Phone"] = "+1 555 0100", ["Email"] = "ann@acme.test", ["Reseller"] = "Best Reseller"
            };
            // Change fires each input's change event, so the component's model holds every value
            // before the form is submitted.
            foreach (var (id, value) in form)
                page.Find("#" + id).Change(value);

            page.Find("form").Submit();

            // Registration completes asynchronously, so both texts are retried until they appear,
            // for up to ten seconds.
            page.WaitForAssertion(() =>
            {
                Assert.Contains("Registration failed.", page.Markup);
                Assert.Contains("Licence key 'WB-TEST-0001' for 3CXWBV20 is not registered", page.Markup);
            }, TimeSpan.FromSeconds(10));
            string logged;
            // Output can grow while tests run, so it is read under its own lock. The last matching
            // line is taken as this test's request.
            lock (standIns.Output)
                logged = standIns.Output.Last(line => line.Contains("registration request "));
            // The text after the marker is the URL-escaped encrypted request. It is unescaped
            // before it is decrypted with the manager's key.
            var sent = LanvoLixLicenseManager.DecryptLicenseRequest(Uri.UnescapeDataString(logged.Split("registration request ")[1].Trim()), "REPLACE_WITH_KEY");
            Assert.Equal(("WB-TEST-0001", "Acme Calls", "Ann Smith", "1 Main Street", "Floor 2", "Springfield", "62701", "+1 555 0100", "ann@acme.test", "Best Reseller"),
                (sent.Key, sent.CustomerName, sent.ContactName, sent.Address1, sent.Address2, sent.City, sent.Zip, sent.Phone, sent.Email, sent.Reseller));
            // These values come from the page and the machine, not from the form: the product
            // code, the two versions and the local machine name.
            Assert.Equal(("3CXWBV20", "20.0.23.0", "20.0", Environment.MachineName), (sent.VTProduct, sent.VTVersion, sent.PBXVersion, sent.PC));
        }
    }
}
