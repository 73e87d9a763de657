// Stand-in for the Aliyun OSS SDK (Aliyun.OSS), which no package registry serves. It keeps the
// objects for real, as files in a folder of this machine (%TEMP%\oss\<bucket>\<key>), whatever the
// endpoint and keys; a missing object gives an OssException with the code NoSuchKey.
using System;
using System.IO;
using System.Linq;
using Aliyun.OSS.Common;

namespace Aliyun.OSS
{
    public class OssClient
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "oss");

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret)
        {
        }

        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, string securityToken)
        {
        }

        static string ObjectPath(string bucketName, string key)
        {
            return Path.Combine(root, bucketName, key.Replace('/', Path.DirectorySeparatorChar));
        }

        static FileInfo Existing(string bucketName, string key)
        {
            var file = new FileInfo(ObjectPath(bucketName, key));
            // A missing bucket also gives NoSuchKey in this stub, whereas OSS answers
            // NoSuchBucket.
            if (!file.Exists)
            {
                throw new OssException("NoSuchKey", "The specified key does not exist.", Guid.NewGuid().ToString("N"), bucketName);
            }
            return file;
        }

        /// <summary>
        /// This stub's PutObject returns nothing; the SDK's PutObject returns a PutObjectResult.
        /// </summary>
        public void PutObject(string bucketName, string key, Stream content)
        {
            var path = ObjectPath(bucketName, key);
            // Creating the folder lets a put into any bucket name succeed in this stub; OSS
            // rejects a bucket that does not exist with NoSuchBucket.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                content.CopyTo(file);
            }
        }

        public void PutObject(string bucketName, string key, string fileToUpload)
        {
            using (var content = File.OpenRead(fileToUpload))
            {
                PutObject(bucketName, key, content);
            }
        }

        /// <summary>Copies the file in parts of partSize bytes.</summary>
        public PutObjectResult PutBigObject(string bucketName, string key, string fileToUpload, ObjectMetadata metadata, long? partSize)
        {
            var path = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var content = File.OpenRead(fileToUpload))
            using (var file = File.Create(path))
            {
                var part = new byte[partSize ?? 81920];
                int read;
                while ((read = content.Read(part, 0, part.Length)) > 0)
                {
                    file.Write(part, 0, read);
                }
            }
            return new PutObjectResult();
        }

        public ObjectMetadata GetObjectMetadata(string bucketName, string key)
        {
            return new ObjectMetadata { ContentLength = Existing(bucketName, key).Length };
        }

        public OssObject GetObject(string bucketName, string key)
        {
            return new OssObject(Existing(bucketName, key).OpenRead());
        }

        public ObjectListing ListObjects(string bucketName, string prefix)
        {
            var bucket = new DirectoryInfo(Path.Combine(root, bucketName));
            var files = new FileInfo[0];
            if (bucket.Exists)
            {
                files = bucket.GetFiles("*", SearchOption.AllDirectories)
                    .Where(f => f.FullName.Substring(bucket.FullName.Length + 1).Replace(Path.DirectorySeparatorChar, '/').StartsWith(prefix ?? ""))
                    .ToArray();
            }
            return new ObjectListing
            {
                ContentLength = files.Sum(f => f.Length),
                ObjectSummaries = files.Select(f => new OssObjectSummary()).ToArray()
            };
        }
    }

    public class ObjectMetadata
    {
        public long ContentLength { get; set; }
    }

    public class OssObject
    {
        internal OssObject(Stream content)
        {
            Content = content;
        }

        public Stream Content { get; private set; }
    }

    /// <summary>A listing; ContentLength is the total size of the objects listed.</summary>
    public class ObjectListing
    {
        public long ContentLength { get; internal set; }
        public System.Collections.Generic.IEnumerable<OssObjectSummary> ObjectSummaries { get; internal set; }
    }

    public class OssObjectSummary
    {
    }

    public class PutObjectResult
    {
    }
}

namespace Aliyun.OSS.Common
{
    public class OssException : Exception
    {
        public OssException(string errorCode, string message, string requestId, string hostId)
            : base(message)
        {
            ErrorCode = errorCode;
            RequestId = requestId;
            HostId = hostId;
        }

        public string ErrorCode { get; private set; }

        public string RequestId { get; private set; }

        public string HostId { get; private set; }
    }
}
