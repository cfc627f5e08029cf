/*
 * Checks the file-type signature tables on small zero-filled buffers. IsRawDataFound must
 * recognise a header at the buffer's start and report its type id. CheckTrailerSignature, given
 * that id, must find where the file ends and return in its out value the index one past the last
 * trailer byte. Each test calls the two in that order, because the id from the first selects the
 * trailer rule used by the second.
 */
using PrinoVex.Storage;
using Xunit;

namespace PrinoVex.Storage.Tests
{
    public class FileTypeSignaturesTests
    {
        /// <summary>
        /// Returns a zero-filled buffer of the given size with head copied at index 0; a head
        /// longer than size makes CopyTo throw, so every size used here exceeds its header.
        /// </summary>
        private static byte[] Buffer(int size, params byte[] head)
        {
            byte[] buffer = new byte[size];
            head.CopyTo(buffer, 0);
            return buffer;
        }

        [Fact]
        public void PngHeaderIsTypeThirteenAndTrailerEndsAfterIEND()
        {
            byte[] buffer = Buffer(64, 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A);
            // The trailer's eight bytes sit at 20 to 27, so the end reported is 20 + 8 = 28.
            new byte[] { 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82 }.CopyTo(buffer, 20);

            Assert.True(FileTypeSignatures.IsRawDataFound(ref buffer, out int fileTypeID));
            Assert.Equal(13, fileTypeID);
            Assert.True(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref buffer, out int end));
            Assert.Equal(28, end);
        }

        [Fact]
        public void PdfTrailerNeedsOnlyZeroesAfterEOF()
        {
            byte[] buffer = Buffer(64, 0x25, 0x50, 0x44, 0x46);
            byte[] eof = { 0x0A, 0x25, 0x25, 0x45, 0x4F, 0x46, 0x0A };
            // The seven bytes of eof at 30 to 36 give an end of 30 + 7 = 37.
            eof.CopyTo(buffer, 30);

            Assert.True(FileTypeSignatures.IsRawDataFound(ref buffer, out int fileTypeID));
            Assert.Equal(11, fileTypeID);
            Assert.True(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref buffer, out int end));
            Assert.Equal(37, end);

            // A non-zero byte after the only end marker makes the trailer check fail.
            buffer[50] = 0x41;
            Assert.False(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref buffer, out end));

            // An incremental update: more data after the first %%EOF, then the last one.
            eof.CopyTo(buffer, 52);
            // With a second copy at 52, the later marker counts, so the end is 52 + 7 = 59.
            Assert.True(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref buffer, out end));
            Assert.Equal(59, end);
        }

        [Fact]
        public void Mp4HeaderWithABoxStartingInItsLastBytesIsFound()
        {
            byte[] buffer = Buffer(512, 0x00, 0x00, 0x01, 0xF8, 0x66, 0x74, 0x79, 0x70, 0x69, 0x73, 0x6F, 0x6D);
            // An eight-byte box header at 504 fills the buffer's last bytes up to 512, and the
            // header must still be recognised.
            new byte[] { 0x00, 0x00, 0x10, 0x00, 0x6D, 0x6F, 0x6F, 0x76 }.CopyTo(buffer, 504);

            Assert.True(FileTypeSignatures.IsRawDataFound(ref buffer, out int fileTypeID));
            Assert.Equal(31, fileTypeID);
        }

        [Fact]
        public void JpegAndHtmlTrailersEndAfterTheirWholeEndMarker()
        {
            byte[] jpeg = Buffer(64, 0xFF, 0xD8, 0xFF, 0xE0);
            jpeg[40] = 0xFF;
            // The end marker takes indexes 40 and 41, so the end is 42, past both of its bytes.
            jpeg[41] = 0xD9;
            Assert.True(FileTypeSignatures.IsRawDataFound(ref jpeg, out int fileTypeID));
            Assert.Equal(5, fileTypeID);
            Assert.True(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref jpeg, out int end));
            Assert.Equal(42, end);

            // The 27-character document gives an end of 27, just past its closing tag.
            byte[] html = Buffer(64, System.Text.Encoding.ASCII.GetBytes("<html><body>x</body></html>"));
            Assert.True(FileTypeSignatures.IsRawDataFound(ref html, out fileTypeID));
            Assert.Equal(26, fileTypeID);
            Assert.True(FileTypeSignatures.CheckTrailerSignature(fileTypeID, ref html, out end));
            Assert.Equal(27, end);
        }

        [Fact]
        public void UnknownHeaderIsNoRawData()
        {
            byte[] buffer = Buffer(64, 0x01, 0x02, 0x03, 0x04);
            Assert.False(FileTypeSignatures.IsRawDataFound(ref buffer, out int fileTypeID));
        }
    }
}
