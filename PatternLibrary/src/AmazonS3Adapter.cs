using System;
using System.Configuration;
using System.IO;
using System.Net;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;

namespace PatternLibrary
{
    /// <summary>
    /// The pattern images in S3, with a local cache of the objects read. The bucket, service URL,
    /// credentials and cache folder come from the app settings S3BucketName, S3ServiceURL,
    /// AWSAccessKey, AWSSecretKey and S3CacheFolder.
    /// </summary>
    public class AmazonS3Adapter
    {
        private static readonly Lazy<AmazonS3Adapter> instance = new Lazy<AmazonS3Adapter>(() => new AmazonS3Adapter());

        public static AmazonS3Adapter Instance { get { return instance.Value; } }

        private readonly AmazonS3Client client;
        private readonly string bucketName;
        private readonly string cacheFolder;

        private AmazonS3Adapter()
        {
            var settings = ConfigurationManager.AppSettings;
            client = new AmazonS3Client(new BasicAWSCredentials(settings["AWSAccessKey"], settings["AWSSecretKey"]),
                new AmazonS3Config { ServiceURL = settings["S3ServiceURL"], ForcePathStyle = true });
            bucketName = settings["S3BucketName"];
            cacheFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["S3CacheFolder"]);
        }

        /// <summary>
        /// The S3 key of a pattern URL (/PatternLibrary/User/1/name.bmp) or of the image path under
        /// /PatternLibrary/ (User/1/name.bmp): User/1/name.bmp.
        /// </summary>
        public string GetS3Path(string url)
        {
            string path = url.TrimStart('/');
            return path.StartsWith("PatternLibrary/") ? path.Substring("PatternLibrary/".Length) : path;
        }

        public void DeleteObjectFromS3(string s3Path)
        {
            client.DeleteObject(bucketName, s3Path);
            System.IO.File.Delete(GetCachePath(s3Path));
        }

        public void CopyObjectInS3(string sourceS3Path, string destinationS3Path)
        {
            client.CopyObject(bucketName, sourceS3Path, bucketName, destinationS3Path);
        }

        public void MoveObjectInS3(string sourceS3Path, string destinationS3Path)
        {
            CopyObjectInS3(sourceS3Path, destinationS3Path);
            DeleteObjectFromS3(sourceS3Path);
        }

        /// <summary>
        /// The cached copy of an object, downloaded from S3 first when it is not cached; null when S3 has no such object.
        /// </summary>
        public FileInfo GetCachedObjectOrDownloadFromS3(string s3Path)
        {
            FileInfo cached = new FileInfo(GetCachePath(s3Path));
            if (!cached.Exists)
            {
                try
                {
                    using (GetObjectResponse response = client.GetObject(bucketName, s3Path))
                    {
                        response.WriteResponseStreamToFile(cached.FullName);
                    }
                }
                catch (AmazonS3Exception e) when (e.StatusCode == HttpStatusCode.NotFound)
                {
                    return null;
                }
                cached.Refresh();
            }
            return cached;
        }

        private string GetCachePath(string s3Path)
        {
            return Path.Combine(cacheFolder, s3Path);
        }
    }
}
