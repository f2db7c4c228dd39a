// Stand-in for the Aliyun OSS SDK's client and the OSS service behind it, neither of which can be
// had here: objects are kept in memory, and links are signed as OSS signs them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.OSS
{

    public class OssClient
    {
        // Static, because a caller may build a new client for every call.
        public static readonly Dictionary<string, byte[]> Objects = new Dictionary<string, byte[]>();

        private readonly string _endpoint;
        private readonly string _accessKeyId;
        private readonly string _accessKeySecret;

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
            _endpoint = endpoint;
            _accessKeyId = accessKeyId;
            _accessKeySecret = accessKeySecret;
        }

        public void PutObject(string bucketName, string key, Stream content)
        {
            var buffer = new MemoryStream();
            content.CopyTo(buffer);
            Objects[$"{_endpoint}/{bucketName}/{key}"] = buffer.ToArray();
        }

        public Uri GeneratePresignedUri(string bucketName, string key)
        {
            return GeneratePresignedUri(bucketName, key, DateTime.UtcNow.AddMinutes(15));
        }

        public Uri GeneratePresignedUri(string bucketName, string key, DateTime expiration)
        {
            var expires = new DateTimeOffset(expiration).ToUnixTimeSeconds();
            using var hmac = new HMACSHA1(Encoding.UTF8.GetBytes(_accessKeySecret));
            var hash = hmac.ComputeHash(Encoding.UTF8.GetBytes($"GET\n\n\n{expires}\n/{bucketName}/{key}"));
            var signature = Uri.EscapeDataString(Convert.ToBase64String(hash));
            return new Uri($"{_endpoint}/{bucketName}/{key}?Expires={expires}&OSSAccessKeyId={_accessKeyId}&Signature={signature}");
        }
    }
}
