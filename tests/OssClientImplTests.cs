/*
 * Verifies that OssClientImpl uploads bytes into OssClient's static Objects map, keyed by
 * endpoint, bucket and slash-free key. It also checks that presigning returns a bare link when no
 * expiry is given and a signed query otherwise.
 */
using Aliyun.OSS;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using Xunit;

namespace Sysato.Oss.Tests
{

    public class OssClientImplTests
    {
        private const string BareLink = "https://oss.example.com/bucket/a/b.txt";
        /// <summary>
        /// xUnit builds a new instance for each test, but OssClient.Objects is static, so stored
        /// objects persist between tests.
        /// </summary>
        private readonly OssClientImpl _client;

        public OssClientImplTests()
        {
            _client = new OssClientImpl(NullLoggerFactory.Instance, "bucket", "https://oss.example.com", "key-id", "key-secret");
        }

        [Fact]
        public void PutObjectStoresBytesUnderKeyWithoutLeadingSlash()
        {
            var bytes = new byte[] { 1, 2, 3 };
            _client.PutObject("/a/b.txt", bytes);
            Assert.Equal(bytes, OssClient.Objects[BareLink]);
        }

        [Fact]
        public void GeneratePresignedUriGivesBareLinkOrOneSignedUntilExpiry()
        {
            Assert.Equal(BareLink, _client.GeneratePresignedUri("/a/b.txt", null));
            // The key has no leading slash, to show both key forms resolve to the same path.
            var signed = _client.GeneratePresignedUri("a/b.txt", new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc));
            Assert.StartsWith(BareLink + "?", signed);
            // Unix seconds for the UTC DateTime passed above.
            Assert.Contains("Expires=1893456000", signed);
            Assert.Contains("OSSAccessKeyId=key-id", signed);
            // The Base64 signature is URL-escaped, so its trailing '=' appears as %3D.
            Assert.Contains("Signature=AcIqjCxnXvz9YBoQf4ZVsgEPlPI%3D", signed);
        }
    }
}
