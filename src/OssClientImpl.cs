/*
 * Uploads byte arrays to an Aliyun OSS bucket and builds URLs to objects in it. Both public
 * methods drop one leading slash from the object key, log it, and build a fresh SDK client from
 * the endpoint and key pair captured in the constructor. When no expiry is given, the returned URL
 * has its query string cut off.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;

namespace Sysato.Oss
{

    public class OssClientImpl
    {
        private readonly ILogger _logger;
        private readonly string _bucketName;
        private readonly string _endpoint;
        private readonly string _accessKey;
        private readonly string _accessKeySecret;

        public OssClientImpl(ILoggerFactory loggerFactory, string buckedName, string endpoint, string accessKey, string accessKeySecret)
        {
            _logger = loggerFactory.CreateLogger<OssClientImpl>();
            _bucketName = buckedName;
            _endpoint = endpoint;
            _accessKey = accessKey;
            _accessKeySecret = accessKeySecret;
        }

        public void PutObject(string fileName, byte[] bytes)
        {
            // Keys are taken relative to the bucket root, so one leading slash is dropped:
            // "/img/a.png" becomes "img/a.png", while "//a" still keeps one slash.
            if (fileName.StartsWith("/"))
            {
                fileName = fileName.Substring(1);
            }
            _logger.LogInformation("put object " + fileName);
            var client = GetOssClient();
            client.PutObject(_bucketName, fileName, new MemoryStream(bytes));
        }

        /// <summary>
        /// 获取预签名URL
        /// </summary>
        /// <param name="fileName">文件名（路径不以OSS根路径开头）</param>
        /// <param name="expireTime">过期时间，为NULL表示不过期</param>
        /// <returns></returns>
        public string GeneratePresignedUri(string fileName, DateTime? expireTime)
        {
            if (fileName.StartsWith("/"))
            {
                fileName = fileName.Substring(1);
            }
            var client = GetOssClient();
            _logger.LogInformation("generate url for " + fileName);
            if (expireTime == null)
            {
                var temp = client.GeneratePresignedUri(_bucketName, fileName)?.ToString() ?? "";
                var idx = temp.IndexOf('?');
                if (idx > 0)
                {
                    return temp[..idx];
                }
                return temp;
            }
            else
            {
                //访问预签名URL时需要客户端进行保密，防止源数据泄露
                return client.GeneratePresignedUri(_bucketName, fileName, expireTime.Value)?.ToString() ?? "";
            }
        }

        /// <summary>
        /// A new client is built on each call and none is kept between calls.
        /// </summary>
        private Aliyun.OSS.OssClient GetOssClient()
        {
            return new Aliyun.OSS.OssClient(_endpoint, _accessKey, _accessKeySecret);
        }
    }
}
