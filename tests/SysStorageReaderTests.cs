/*
 * Tests SysStorageReader over image files. It covers reads at unaligned offsets and past the end,
 * a \\.\PhysicalDrive name resolved through the App.config setting, and Open failing for a device
 * or file that is not there.
 */
using System;
using System.Configuration;
using System.IO;
using PrinoVex.IO;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    // Tests that write the image named by the test App.config's \\.\PhysicalDrive0 setting share one collection,
    // so that they do not run at the same time.
    [Collection("PhysicalDrive0 image")]
    public class SysStorageReaderTests
    {
        /// <summary>
        /// Seeding Random with the length gives the same bytes for the same length. It is internal
        /// so SysFileIOMonitorTests can reuse it.
        /// </summary>
        internal static byte[] Pattern(int length)
        {
            byte[] data = new byte[length];
            new Random(length).NextBytes(data);
            return data;
        }

        private static byte[] Slice(byte[] data, long offset, int length)
        {
            byte[] slice = new byte[length];
            Array.Copy(data, offset, slice, 0, length);
            return slice;
        }

        [Fact]
        public void ReadReturnsTheImageBytesAtUnalignedOffsetsAndZeroesPastTheEnd()
        {
            string image = Path.GetTempFileName();
            // 3 MiB + 123 bytes, so the image ends partway through a sector.
            byte[] data = Pattern(3 * 1024 * 1024 + 123);
            File.WriteAllBytes(image, data);
            try
            {
                using (SysStorageReader reader = new SysStorageReader(image, -1))
                {
                    Assert.True(reader.Open());
                    Assert.Equal(data.Length, reader.Size);
                    // A plain image file gives no disk geometry.
                    Assert.Null(reader.DiskGeometry);

                    byte[] buffer;
                    Assert.True(reader.Read(out buffer, 1234567, 7777));
                    Assert.Equal(Slice(data, 1234567, 7777), buffer);
                    // Offset 511 with length 1536 crosses several sector boundaries.
                    Assert.True(reader.Read(out buffer, 511, 1536));
                    Assert.Equal(Slice(data, 511, 1536), buffer);

                    // Only 100 bytes remain, yet the buffer is still 512 bytes long, with zeros
                    // after the data.
                    Assert.True(reader.Read(out buffer, data.Length - 100, 512));
                    Assert.Equal(512, buffer.Length);
                    Assert.Equal(Slice(data, data.Length - 100, 100), Slice(buffer, 0, 100));
                    Assert.Equal(new byte[412], Slice(buffer, 100, 412));

                    // A read that starts exactly at the end returns false.
                    Assert.False(reader.Read(out buffer, data.Length, 512));
                }
            }
            finally
            {
                File.Delete(image);
            }
        }

        [Fact]
        public void PhysicalDriveNameIsResolvedThroughTheSetting()
        {
            // The setting maps the device name to an image path, and the test writes its image
            // there.
            string image = ConfigurationManager.AppSettings[@"\\.\PhysicalDrive0"];
            Assert.False(string.IsNullOrEmpty(image), @"the test App.config needs an appSettings key \\.\PhysicalDrive0");
            byte[] data = Pattern(64 * 1024);
            File.WriteAllBytes(image, data);
            try
            {
                SysStorageReader reader = new SysStorageReader(@"\\.\PhysicalDrive0", -1);
                Assert.True(reader.Open());
                // Name keeps the device name, not the mapped path.
                Assert.Equal(@"\\.\PhysicalDrive0", reader.Name);
                Assert.Equal(data.Length, reader.Size);
                byte[] buffer;
                Assert.True(reader.Read(out buffer, 1000, 3000));
                Assert.Equal(Slice(data, 1000, 3000), buffer);
                reader.Close();
            }
            finally
            {
                File.Delete(image);
            }
        }

        [Fact]
        public void OpenIsFalseForAMissingDevice()
        {
            // One case is a drive name with no setting; the other is a fresh GUID temp path that
            // does not exist.
            Assert.False(new SysStorageReader(@"\\.\PhysicalDrive99", -1).Open());
            Assert.False(new SysStorageReader(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".img"), -1).Open());
        }
    }
}
