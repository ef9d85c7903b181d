using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using BackupWebService;
using DalnoVan.Common.Entities.Settings;
using DalnoVan.Service.Communication;
using DalnoVan.WebService.BAService;
using Xunit;

namespace DalnoVan.Entities.Tests
{
    /// <summary>
    /// Each test starts the web service stand-in on a free port and puts the escrow certificate,
    /// whose subject is "CN=DalnoVan BV", into the machine's "My" store; both go when it ends.
    /// </summary>
    public class SecretKeyServiceTests : IDisposable
    {
        private readonly X509Certificate2 certificate;
        private readonly BackupWebServiceStandIn service;

        public SecretKeyServiceTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            service = new BackupWebServiceStandIn(port);
            TestSupport.StartOn(TestSupport.NewFolder());
            ServiceSettingsEngine.Instance.Settings.webref = service.Url;

            certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DalnoVan.cer"));
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
            }
        }

        public void Dispose()
        {
            service.Dispose();
            // The certificate added in the constructor is taken out of the machine store again, so
            // it does not outlive the test.
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
            }
        }

        [Fact]
        public void SecretKeyIsDepositedOnceAndVerified()
        {
            Assert.Equal(SecretKeyStorageResult.KeyStored, SecretKeyService.StoreSecretKey("first key"));
            // Depositing the same key again reports it as stored before, and a different key is
            // refused once a key is held.
            Assert.Equal(SecretKeyStorageResult.KeyStoredPreviously, SecretKeyService.StoreSecretKey("first key"));
            Assert.Equal(SecretKeyStorageResult.KeyNotStored, SecretKeyService.StoreSecretKey("another key"));

            Assert.Equal(DigiNotarKeyVerification.KeyCorrect, SecretKeyService.VerifySecretKey("first key", CommunicationService.Service));
            Assert.Equal(DigiNotarKeyVerification.KeyFaulty, SecretKeyService.VerifySecretKey("another key", CommunicationService.Service));

            Assert.True(SecretKeyService.StoreSecretKeyReminder("my first pet", null));
            Assert.Equal("my first pet", service.Reminder);
        }

        [Fact]
        public void UnreachableServiceStoresNothing()
        {
            service.Dispose();
            Assert.Equal(SecretKeyStorageResult.KeyNotStored, SecretKeyService.StoreSecretKey("first key"));
            Assert.Equal(DigiNotarKeyVerification.KeyFaulty, SecretKeyService.VerifySecretKey("first key", CommunicationService.Service));
            Assert.Throws<WebException>(() => SecretKeyService.StoreSecretKeyReminder("my first pet", CommunicationService.Service));
            Assert.False(SecretKeyService.HasCertificate());
        }

        [Fact]
        public void KeyDataIsTheSaltedSha1Hash()
        {
            var salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER");
            var text = Encoding.UTF8.GetBytes("first key");
            // The expected data is SHA-1 over the text followed by the salt, then that hash with
            // the salt appended. With 9 text bytes and 16 salt bytes, 25 bytes hash to 20, giving
            // 36 bytes or 48 Base64 characters.
            var input = new byte[text.Length + salt.Length];
            text.CopyTo(input, 0);
            salt.CopyTo(input, text.Length);
            var hash = new SHA1Managed().ComputeHash(input);
            var expected = new byte[hash.Length + salt.Length];
            hash.CopyTo(expected, 0);
            salt.CopyTo(expected, hash.Length);

            Assert.Equal(Convert.ToBase64String(expected), SimpleHash.ComputeHash("first key", "SHA1", salt));
            // GetKeyData returns the ASCII bytes of that Base64 text, so it hashes with this same
            // salt.
            Assert.Equal(Encoding.ASCII.GetBytes(Convert.ToBase64String(expected)), SecretKeyService.GetKeyData("first key"));
            // Without a salt each call uses a fresh one, so two hashes of the same text differ.
            Assert.NotEqual(SimpleHash.ComputeHash("first key", "SHA1", null), SimpleHash.ComputeHash("first key", "SHA1", null));
        }
    }
}
