// Stand-in for Aliyun's OSS SDK, which no package registry here serves and whose storage service
// can't be reached from here. It keeps only the members that PhotoEditor calls, and stores each
// object as the file <store>/<bucket>/<key>, <store> being the folder named by the environment
// variable OSS_STORE (default: the folder oss-store in the system's temp folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Aliyun.OpenServices.OpenStorageService
{
    public class ObjectMetadata
    {
        private readonly IDictionary<string, string> userMetadata = new Dictionary<string, string>();

        public IDictionary<string, string> UserMetadata
        {
            get { return userMetadata; }
        }
    }

    public class PutObjectResult
    {
        public string ETag { get; internal set; }
    }

    public class OssClient
    {
        public OssClient(string accessKeyId, string accessKeySecret)
        {
        }

        /// <summary>
        /// Stores the stream's bytes under bucket and key, replacing an object that is there, and
        /// returns their MD5 in hex as the ETag.
        /// </summary>
        public PutObjectResult PutObject(string bucketName, string key, Stream content, ObjectMetadata metadata)
        {
            if (string.IsNullOrEmpty(bucketName))
            {
                throw new ArgumentException("The bucket name must not be empty.", "bucketName");
            }
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("The object key must not be empty.", "key");
            }
            byte[] bytes;
            using (var buffer = new MemoryStream())
            {
                content.CopyTo(buffer);
                bytes = buffer.ToArray();
            }
            string store = Environment.GetEnvironmentVariable("OSS_STORE");
            if (string.IsNullOrEmpty(store))
            {
                store = Path.Combine(Path.GetTempPath(), "oss-store");
            }
            string file = Path.Combine(Path.Combine(store, bucketName), key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);

            var eTag = new StringBuilder();
            using (var md5 = MD5.Create())
            {
                foreach (byte b in md5.ComputeHash(bytes))
                {
                    eTag.Append(b.ToString("X2"));
                }
            }
            return new PutObjectResult { ETag = eTag.ToString() };
        }
    }
}
