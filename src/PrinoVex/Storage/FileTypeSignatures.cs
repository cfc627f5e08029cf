/*
 * Identifies file types by fixed header bytes at the start of a buffer, then finds where a file of
 * each type ends in a later buffer. IsRawDataFound tries the header checks in a fixed order and
 * reports the numeric type ID of the first one that matches. CheckTrailerSignature takes such an
 * ID and sends the buffer to the matching end-marker search, which returns a position derived from
 * the marker, usually the index just after it. The header checks set the type ID to 3 on a miss,
 * except IsAISignatureFound, which uses 0. The end-marker searches leave the offset at -1 on a
 * miss. Most checks depend only on the buffer, but the ftyp, MIDI, MXF and INDD paths keep static
 * state between calls, so a header check must run before its end-marker search, and all callers
 * share that state.
 */
using System;

namespace PrinoVex.Storage {
    internal static class FileTypeSignatures {
        /// <summary>
        /// log4net logger for this type. Every catch block writes the exception here.
        /// IsftypBasedSignatureFound also writes a plain message at Error level when its box walk
        /// finds the box it looks for.
        /// </summary>
        private static readonly log4net.ILog ErrorLogger;
        /// <summary>
        /// Running end position shared by three paths. IsftypBasedSignatureFound adds box lengths
        /// into it. IsMIDITrailerSignatureFound and IsMXFTrailerSignatureFound keep in it, across
        /// calls, the position where the next chunk or partition starts. Only the ftyp, MIDI and
        /// MXF header checks reset it.
        /// </summary>
        private static long m_TotalfileSize;
        /// <summary>
        /// Total length of all buffers passed so far to IsMIDITrailerSignatureFound or
        /// IsMXFTrailerSignatureFound. Compared with m_TotalfileSize, it tells whether the next
        /// boundary falls inside the current buffer. The same three header checks that reset
        /// m_TotalfileSize reset this.
        /// </summary>
        private static long m_TotalBytesRead;
        /// <summary>
        /// Set by IsftypBasedSignatureFound when its box walk reaches a box matching its pattern.
        /// IsftypBasedTrailerSignatureFound reads it to choose which of two four-byte tags to
        /// search for. The field is internal, so other code in the assembly can also read or change
        /// it between the two calls.
        /// </summary>
        internal static bool m_isMOOV;
        /// <summary>
        /// Toggle used only by IsINDDSignatureFound. While it is true, a matching header is
        /// accepted and the flag is cleared. While it is false, a matching header is rejected and
        /// the flag is set again.
        /// </summary>
        private static bool m_ItsFirstINDD;

        /// <summary>
        /// Sets the starting state explicitly: both counters at zero and m_isMOOV false, as after a
        /// header reset. m_ItsFirstINDD starts true, so the first matching INDD header of the
        /// process is accepted rather than rejected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static FileTypeSignatures() {
            ErrorLogger = log4net.LogManager.GetLogger(typeof(FileTypeSignatures));
            m_TotalfileSize = 0;
            m_TotalBytesRead = 0;
            m_isMOOV = false;
            m_ItsFirstINDD = true;
        }

        /// <summary>
        /// Sends the buffer to the end-marker search chosen by the type ID and passes that search's
        /// result and offset straight through. Several IDs share one search: 11, 48 and 85 use the
        /// PDF search; 14, 27, 28, 29 and 67 use the four-byte record search; 7 and 10 use the XLS
        /// search; 63 and 69 use the MDB search. IDs with no case fall to default and return false
        /// with an offset of -1. These include 3 and the ftyp IDs 31, 33 to 36 and 40, so
        /// IsftypBasedTrailerSignatureFound is never reached from here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool CheckTrailerSignature(int p_intFileTypeID, ref byte[] f_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            // Each search also assigns its out parameter first thing, but this -1 is what the
            // default case returns.
            OffsetFromStart = -1;
            try {
                switch (p_intFileTypeID) {
                    case 4:
                        result = IsZipTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 5:
                        result = IsJPEGTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 6:
                        result = IsGIFTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 11:
                    case 48:
                    case 85:
                        result = IsPDFTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 13:
                        result = IsPNGTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 14:
                    case 27:
                    case 28:
                    case 29:
                    case 67:
                        result = IsOffice2007_2015TrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 20:
                        result = IsMPEGTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 23:
                        result = IsICSTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 24:
                        result = IsVCFTrailerFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 25:
                        result = IsRTFTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 26:
                        result = IsHTMLTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 30:
                        result = IsDMGTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 38:
                        result = IsWMVTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 45:
                        result = IsWMFTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 46:
                        result = IsSVGTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 49:
                        result = IsEPSTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 50:
                        result = IsMIDITrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 58:
                        result = IsRATrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 56:
                        result = IsMXFTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 61:
                        result = IsTARTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 62:
                        result = IsARJTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 63:
                    case 69:
                        result = IsMDBTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 77:
                        result = IsAEPTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 86:
                        result = IsINDDTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 7:
                    case 10:
                        result = IsXLSTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 89:
                        result = IsX3FTrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 95:
                        result = IsFH9TrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    case 96:
                        result = IsFH11TrailerSignatureFound(ref f_byteBuffer, out OffsetFromStart);
                        break;
                    default:
                        break;
                }
            } catch (System.Exception e) {
                ErrorLogger.Error(e);
            }

            return result;
        }

        /// <summary>
        /// Runs the header checks in the order written. Because || stops at the first true, the
        /// reported ID is the one set by the first check that matches. Every check assigns the out
        /// value even on a miss. So when nothing matches, the reported value comes from the last
        /// check, IsFH11SignatureFound, which leaves 3. Order matters where headers overlap:
        /// IsCR2SignatureFound runs before IsTIFFSignatureFound, so a buffer with both header bytes
        /// and the two extra bytes at 8 and 9 gets a CR2 ID, never a TIFF one.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRawDataFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = -1;

            // The header checks read fixed indices without a length test, and this method has no
            // catch. On the path where nothing matches, the highest fixed index read outside a try
            // is 35, so a buffer of fewer than 36 bytes throws to the caller. Checks with side
            // effects still run whenever they are reached. IsftypBasedSignatureFound zeroes the
            // shared counters on a header match even if its box walk then returns false and the
            // chain moves on. IsINDDSignatureFound flips its toggle on every matching header.
            if (IsGIFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsPSSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsEPSSignatureFound(ref p_byteBuffer, out p_intFileTypeID)  ||

            IsPDFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsPNGSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsOffice2007_2015SignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsPKBasedSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsPSTSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsOSTSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsVCFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsICSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsRTFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsHTMLSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsDMGSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsftypBasedSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsWmvBasedSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsAUSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsAIFFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsWMFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsSVGSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsVQFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsISOSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            Is7ZSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsTARSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsARJSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsMDBSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsSQLITESignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsNSFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsACCDBSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsMKVSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsCR2SignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsTIFFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsDBXSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsAEPSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsICOSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsINDDSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsRAFSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsPATSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsX3FSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsCABSignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsFH9SignatureFound(ref p_byteBuffer, out p_intFileTypeID) ||

            IsJPEGSignatureFound(ref p_byteBuffer, out p_intFileTypeID) || IsFH11SignatureFound(ref p_byteBuffer, out p_intFileTypeID)) {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Masks the high four bits and shifts them down, so the result is always 0 to 15: 0xB3
        /// gives 0x0B and 0x1B gives 0x01. IsMPEGSignatureFound compares this value with 0xB. A
        /// mask and shift on a byte cannot throw, so the catch never runs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte GetLowerNibble(byte p_intByte) {
            byte bResult = 0;
            try {
                bResult = (byte)((p_intByte & 0xF0) >> 4);
            } catch (Exception e) {
                ErrorLogger.Error(e);
            }

            return bResult;
        }

        /// <summary>
        /// Every branch requires the same four-byte prefix at 0. Branches go from most to least
        /// specific, so the last one takes any remaining buffer with the prefix as type 4. Example:
        /// bytes 4 to 7 of 0x14 0x00 0x08 0x00 fail the first branch (byte 6 is not 0x06) and the
        /// second (byte 6 is not 0x00). The third is tried only on bytes 14 to 16, the fourth fails
        /// on byte 4, and the fifth matches, giving 14. When byte 4 is 0x14, the third branch reads
        /// up to index 16, so the buffer must then hold at least 17 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPKBasedSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04 &&
                p_byteBuffer[4] == 0x14 && p_byteBuffer[5] == 0x00 && p_byteBuffer[6] == 0x06 && p_byteBuffer[7] == 0x00) {
                p_intFileTypeID = 14;
                result = true;
            } else if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04 &&
                p_byteBuffer[4] == 0x14 && p_byteBuffer[5] == 0x00 && p_byteBuffer[6] == 0x00 && p_byteBuffer[7] == 0x08 &&
                p_byteBuffer[13] == 0x49 && p_byteBuffer[14] == 0x22 && p_byteBuffer[15] == 0xB9 && p_byteBuffer[16] == 0xBF) {
                p_intFileTypeID = 27;
                result = true;
            } else if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04 &&
                p_byteBuffer[4] == 0x14 && p_byteBuffer[14] == 0x5E && p_byteBuffer[15] == 0xC6 && p_byteBuffer[16] == 0x32) {
                p_intFileTypeID = 29;
                result = true;
            } else if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04 &&
                p_byteBuffer[4] == 0x0A) {
                p_intFileTypeID = 28;
                result = true;
            } else if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04 &&
                p_byteBuffer[4] == 0x14 && p_byteBuffer[5] == 0x00 && p_byteBuffer[6] == 0x08) {
                p_intFileTypeID = 14;
                result = true;
            } else if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04) {
                p_intFileTypeID = 4;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same test as the final branch of IsPKBasedSignatureFound alone, always giving 4 on a
        /// match. IsRawDataFound does not call it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsZipSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x50 && p_byteBuffer[1] == 0x4B && p_byteBuffer[2] == 0x03 && p_byteBuffer[3] == 0x04) {
                p_intFileTypeID = 4;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Scans from index 1 for a two-byte prefix with zero bytes 18, 19 and 20 positions after
        /// it, and returns the match position plus 22. A match at 1000 gives 1022. The loop stops
        /// at Length - 21, so every read stays in range, but the offset can be one past the buffer
        /// length. A match at index 0 is never reported, as in every scan here that starts at 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsZipTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr < p_byteBuffer.Length - 20; itr++) {
                    if (p_byteBuffer[itr] == 0x50 && p_byteBuffer[itr + 1] == 0x4B &&
                        p_byteBuffer[itr + 18] == 0x00 && p_byteBuffer[itr + 19] == 0x00 &&
                        p_byteBuffer[itr + 20] == 0x00) {
                        OffsetFromStart = itr + 22;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Three fixed bytes at 0. IsRawDataFound tries this next to last, so any earlier check
        /// whose header also fits this buffer wins.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsJPEGSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0xff && p_byteBuffer[1] == 0xd8 && p_byteBuffer[2] == 0xff) {
                p_intFileTypeID = 5;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Looks for a two-byte marker followed by five zero bytes and returns the index just after
        /// the marker, so the zeros are not counted: a marker at 5000 gives 5002. A marker followed
        /// by anything other than five zeros is passed over and the scan goes on. The bound Length
        /// - 7 keeps itr + 6 inside the buffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsJPEGTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 7; itr++) {
                    if (p_byteBuffer[itr] == 0xff && p_byteBuffer[itr + 1] == 0xd9 &&
                    p_byteBuffer[itr + 2] == 0x00 && p_byteBuffer[itr + 3] == 0x00 &&
                    p_byteBuffer[itr + 4] == 0x00 && p_byteBuffer[itr + 5] == 0x00 &&
                    p_byteBuffer[itr + 6] == 0x00) {
                        OffsetFromStart = itr + 2;
                        result = true;
                        break;
                    }
                }
            } catch (Exception ex) {
                // An exception is reported as success at itr + 1, not as a miss.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Accepts either of two six-byte headers that differ only at byte 4. Both give type 6.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsGIFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if ((p_byteBuffer[0] == 0x47 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 && p_byteBuffer[3] == 0x38 &&
                p_byteBuffer[4] == 0x37 && p_byteBuffer[5] == 0x61)
                || (p_byteBuffer[0] == 0x47 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 && p_byteBuffer[3] == 0x38 &&
                p_byteBuffer[4] == 0x39 && p_byteBuffer[5] == 0x61)) {
                p_intFileTypeID = 6;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// A match needs a zero byte and a fixed byte at itr and itr + 1, plus zero bytes at itr +
        /// 3 and itr + 4; itr + 2 is not tested. The result is itr + 2, just after the two leading
        /// bytes: a match at 700 gives 702. The bound Length - 2 lets the reads at itr + 3 and itr
        /// + 4 go past the end when no match comes earlier.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsGIFTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 2; itr++) {
                    if (p_byteBuffer[itr] == 0x00 && p_byteBuffer[itr + 1] == 0x3b &&
                        p_byteBuffer[itr + 3] == 0x00 && p_byteBuffer[itr + 4] == 0x00) {
                        OffsetFromStart = itr + 2;
                        result = true;
                        break;
                    }
                }
            } catch (Exception ex) {
                // That out-of-range read lands here. The method returns false but leaves
                // OffsetFromStart at itr + 2 instead of -1, so callers must go by the bool.
                OffsetFromStart = itr + 2;
                result = false;
                ErrorLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Eight-byte header at 0 giving type 7. IsRawDataFound does not call it, though
        /// CheckTrailerSignature handles ID 7 through IsXLSTrailerSignatureFound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsOffice97_2003SignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0xD0 && p_byteBuffer[1] == 0xCF && p_byteBuffer[2] == 0x11 && p_byteBuffer[3] == 0xE0 &&
                p_byteBuffer[4] == 0xA1 && p_byteBuffer[5] == 0xB1 && p_byteBuffer[6] == 0x1A && p_byteBuffer[7] == 0xE1) {
                p_intFileTypeID = 7;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same eight bytes as the first branch of IsPKBasedSignatureFound, with the same ID 14.
        /// IsRawDataFound runs this first, so for these headers the broader check is not reached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsOffice2007_2015SignatureFound(ref byte[] p_byteDataBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteDataBuffer[0] == 0x50 && p_byteDataBuffer[1] == 0x4B && p_byteDataBuffer[2] == 0x03 && p_byteDataBuffer[3] == 0x04 &&
                p_byteDataBuffer[4] == 0x14 && p_byteDataBuffer[5] == 0x00 && p_byteDataBuffer[6] == 0x06 && p_byteDataBuffer[7] == 0x00) {
                p_intFileTypeID = 14;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Finds a four-byte prefix and returns itr + 22, computed as 18 plus the 4 matched bytes:
        /// a prefix at 3000 gives 3022. No bytes after the prefix are tested, so the first such
        /// prefix in the buffer wins. The bound Length - 18 keeps the reads in range, but the
        /// offset can lie a few bytes past the buffer end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsOffice2007_2015TrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr < p_byteBuffer.Length - 18; itr++) {
                    if (p_byteBuffer[itr] == 0x50 && p_byteBuffer[itr + 1] == 0x4B &&
                        p_byteBuffer[itr + 2] == 0x05 && p_byteBuffer[itr + 3] == 0x06) {
                        OffsetFromStart = itr + 18 + 4;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Four-byte header at 0, type 11. IsAISignatureFound tests the same four bytes and adds
        /// bytes 26 to 34 for type 48, but it is not in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPDFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x25 && p_byteBuffer[1] == 0x50 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x46) {
                p_intFileTypeID = 11;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Accepts one five-byte marker in four framings, tested at each position in this order: a
        /// break byte before and after, the same break byte before only, a two-byte break on both
        /// sides, and a different single break byte on both sides. The first framing is tried
        /// before the second, so a trailing break byte, when present, is counted in the offset.
        /// Example: the first framing at 5000 with zeros to the end of the buffer gives 5007.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPDFTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 9; itr++) {
                    if (p_byteBuffer[itr] == 0x0A && p_byteBuffer[itr + 1] == 0x25 &&
                        p_byteBuffer[itr + 2] == 0x25 && p_byteBuffer[itr + 3] == 0x45 &&
                        p_byteBuffer[itr + 4] == 0x4F && p_byteBuffer[itr + 5] == 0x46 &&
                        p_byteBuffer[itr + 6] == 0x0A) {
                        // A marker counts only if every byte after it, to the end of the buffer,
                        // is zero. One nonzero byte sets result to false and breaks, and the outer
                        // scan moves on to later positions. The outer bound Length - 9 leaves at
                        // least one byte after every framing, so this inner loop always runs at
                        // least once.
                        for (int itr1 = itr + 7; itr1 < p_byteBuffer.Length; itr1++) {
                            if (p_byteBuffer[itr1] == 0x00) {
                                result = true;
                            } else {
                                result = false;
                                break;
                            }
                        }
                        if (result) {
                            OffsetFromStart = itr + 7;
                            break;
                        }
                    } else if (p_byteBuffer[itr] == 0x0A && p_byteBuffer[itr + 1] == 0x25 &&
                        p_byteBuffer[itr + 2] == 0x25 && p_byteBuffer[itr + 3] == 0x45 &&
                        p_byteBuffer[itr + 4] == 0x4F && p_byteBuffer[itr + 5] == 0x46) {
                        for (int itr1 = itr + 6; itr1 < p_byteBuffer.Length; itr1++) {
                            if (p_byteBuffer[itr1] == 0x00) {
                                result = true;
                            } else {
                                result = false;
                                break;
                            }
                        }
                        if (result) {
                            OffsetFromStart = itr + 6;
                            break;
                        }
                    } else if (p_byteBuffer[itr] == 0x0D && p_byteBuffer[itr + 1] == 0x0A &&
                        p_byteBuffer[itr + 2] == 0x25 && p_byteBuffer[itr + 3] == 0x25 &&
                        p_byteBuffer[itr + 4] == 0x45 && p_byteBuffer[itr + 5] == 0x4F &&
                        p_byteBuffer[itr + 6] == 0x46 && p_byteBuffer[itr + 7] == 0x0D &&
                        p_byteBuffer[itr + 8] == 0x0A) {
                        for (int itr1 = itr + 9; itr1 < p_byteBuffer.Length; itr1++) {
                            if (p_byteBuffer[itr1] == 0x00) {
                                result = true;
                            } else {
                                result = false;
                                break;
                            }
                        }
                        if (result) {
                            OffsetFromStart = itr + 9;
                            break;
                        }
                    } else if (p_byteBuffer[itr] == 0x0D && p_byteBuffer[itr + 1] == 0x25 &&
                        p_byteBuffer[itr + 2] == 0x25 && p_byteBuffer[itr + 3] == 0x45 &&
                        p_byteBuffer[itr + 4] == 0x4F && p_byteBuffer[itr + 5] == 0x46 &&
                        p_byteBuffer[itr + 6] == 0x0D) {
                        for (int itr1 = itr + 7; itr1 < p_byteBuffer.Length; itr1++) {
                            if (p_byteBuffer[itr1] == 0x00) {
                                result = true;
                            } else {
                                result = false;
                                break;
                            }
                        }
                        if (result) {
                            OffsetFromStart = itr + 7;
                            break;
                        }
                    }
                }
            } catch (Exception ex) {
                // An exception is reported as success at itr + 7, whichever framing was being
                // tested.
                OffsetFromStart = itr + 7;
                result = true;
                ErrorLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Accepts a two-byte pattern at 0, or a three-byte tag at 0 with the same pattern at bytes
        /// 10 and 11. The tag followed by other bytes there is a miss. Not in the IsRawDataFound
        /// chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMP3SignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0xFF && p_byteBuffer[1] == 0xFB) {
                p_intFileTypeID = 12;
                result = true;
            } else if (p_byteBuffer[0] == 0x49 && p_byteBuffer[1] == 0x44 && p_byteBuffer[2] == 0x33) {
                if (p_byteBuffer[10] == 0xFF && p_byteBuffer[11] == 0xFB) {
                    p_intFileTypeID = 12;
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Scans from p_intOffset up to the second-last byte for the same two-byte pattern anywhere
        /// in the buffer, and reports only whether it occurs. A negative offset makes the first
        /// read throw, which is caught and reported as false. An offset at or beyond Length - 1
        /// skips the loop and returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMP3SignatureFound(ref byte[] p_byteBuffer, int p_intOffset) {
            bool result = false;
            try {
                for (int itr = p_intOffset; itr < p_byteBuffer.Length - 1; itr++) {
                    if (p_byteBuffer[itr] == 0xFF && p_byteBuffer[itr + 1] == 0xFB) {
                        result = true;
                        break;
                    }
                }
            } catch (Exception ex) {
                ErrorLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Full eight-byte header at 0, type 13.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPNGSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x89 && p_byteBuffer[1] == 0x50 && p_byteBuffer[2] == 0x4E && p_byteBuffer[3] == 0x47 &&
                p_byteBuffer[4] == 0x0D && p_byteBuffer[5] == 0x0A && p_byteBuffer[6] == 0x1A && p_byteBuffer[7] == 0x0A) {
                p_intFileTypeID = 13;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches an eight-byte run and returns the index just after it: a run at 2000 gives 2008.
        /// The inclusive bound Length - 8 keeps itr + 7 inside, so the offset is at most Length and
        /// never points more than one past the last byte.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPNGTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 8; itr++) {
                    if (p_byteBuffer[itr] == 0x49 && p_byteBuffer[itr + 1] == 0x45 &&
                        p_byteBuffer[itr + 2] == 0x4E && p_byteBuffer[itr + 3] == 0x44 &&
                        p_byteBuffer[itr + 4] == 0xAE && p_byteBuffer[itr + 5] == 0x42 &&
                        p_byteBuffer[itr + 6] == 0x60 && p_byteBuffer[itr + 7] == 0x82) {
                        OffsetFromStart = itr + 8;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Tests bytes 0 to 3 and 8 to 15; bytes 4 to 7 are not read, so any value there is
        /// accepted. IsAVISignatureFound and IsANISignatureFound share the first four bytes and
        /// differ from byte 8. None of the three is in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWAVSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x52 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 && p_byteBuffer[3] == 0x46 &&
                p_byteBuffer[8] == 0x57 && p_byteBuffer[9] == 0x41 && p_byteBuffer[10] == 0x56 && p_byteBuffer[11] == 0x45 &&
                p_byteBuffer[12] == 0x66 && p_byteBuffer[13] == 0x6d && p_byteBuffer[14] == 0x74 && p_byteBuffer[15] == 0x20) {
                p_intFileTypeID = 18;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same layout as IsWAVSignatureFound, with different bytes at 8 to 15, giving type 19.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAVISignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x52 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 && p_byteBuffer[3] == 0x46 &&
                p_byteBuffer[8] == 0x41 && p_byteBuffer[9] == 0x56 && p_byteBuffer[10] == 0x49 && p_byteBuffer[11] == 0x20 &&
                p_byteBuffer[12] == 0x4C && p_byteBuffer[13] == 0x49 && p_byteBuffer[14] == 0x53 && p_byteBuffer[15] == 0x54) {
                p_intFileTypeID = 19;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only two bytes at 0 are tested, so far more buffers pass this than the longer checks.
        /// Type 21. Not in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsBMPSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x42 && p_byteBuffer[1] == 0x4D) {
                p_intFileTypeID = 21;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Shares its first four bytes with IsOSTSignatureFound; only byte 12 tells them apart, and
        /// bytes 4 to 11 are not tested. Type 22.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsPSTSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[0] == 0x21 && p_byteBuffer[1] == 0x42 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x4E &&
                p_byteBuffer[12] == 0x13 && p_byteBuffer[13] == 0x00 && p_byteBuffer[14] == 0x01 && p_byteBuffer[15] == 0x01) {
                p_intFileTypeID = 22;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same as IsPSTSignatureFound except for byte 12, giving type 32.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsOSTSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x21 && p_byteBuffer[1] == 0x42 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x4E &&
                p_byteBuffer[12] == 0x0C && p_byteBuffer[13] == 0x00 && p_byteBuffer[14] == 0x01 && p_byteBuffer[15] == 0x01) {
                p_intFileTypeID = 32;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Sixteen bytes at 0, type 23. The first nine equal those of IsVCFSignatureFound and the
        /// two differ at byte 9, so their order in IsRawDataFound does not change any result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsICSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x42 && p_byteBuffer[1] == 0x45 && p_byteBuffer[2] == 0x47 && p_byteBuffer[3] == 0x49 &&
                p_byteBuffer[4] == 0x4E && p_byteBuffer[5] == 0x3A && p_byteBuffer[6] == 0x56 && p_byteBuffer[7] == 0x43 &&
                p_byteBuffer[8] == 0x41 && p_byteBuffer[9] == 0x4C && p_byteBuffer[10] == 0x45 && p_byteBuffer[11] == 0x4E &&
                p_byteBuffer[12] == 0x44 && p_byteBuffer[13] == 0x41 && p_byteBuffer[14] == 0x52 && p_byteBuffer[15] == 0x0D) {
                p_intFileTypeID = 23;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a fifteen-byte run and returns itr + 15, the index just after it: 1200 gives
        /// 1215. The bound Length - 15 keeps itr + 14 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsICSTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 15; itr++) {
                    if (p_byteBuffer[itr] == 0x45 && p_byteBuffer[itr + 1] == 0x4E && p_byteBuffer[itr + 2] == 0x44 && p_byteBuffer[itr + 3] == 0x3A &&
                        p_byteBuffer[itr + 4] == 0x56 && p_byteBuffer[itr + 5] == 0x43 && p_byteBuffer[itr + 6] == 0x41 && p_byteBuffer[itr + 7] == 0x4C &&
                        p_byteBuffer[itr + 8] == 0x45 && p_byteBuffer[itr + 9] == 0x4E && p_byteBuffer[itr + 10] == 0x44 && p_byteBuffer[itr + 11] == 0x41 &&
                        p_byteBuffer[itr + 12] == 0x52 && p_byteBuffer[itr + 13] == 0x0D && p_byteBuffer[itr + 14] == 0x0A) {
                        OffsetFromStart = itr + 15;
                        result = true;
                        break;
                    }
                }
            } catch (Exception ex) {
                // An exception is reported as success at itr + 15.
                OffsetFromStart = itr + 15;
                result = true;
                ErrorLogger.Error(ex);
            }
            return result;
        }

        /// <summary>
        /// Eleven bytes at 0, type 24. See IsICSignatureFound for the shared prefix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsVCFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x42 && p_byteBuffer[1] == 0x45 && p_byteBuffer[2] == 0x47 && p_byteBuffer[3] == 0x49 &&
                p_byteBuffer[4] == 0x4E && p_byteBuffer[5] == 0x3A && p_byteBuffer[6] == 0x56 && p_byteBuffer[7] == 0x43 &&
                p_byteBuffer[8] == 0x41 && p_byteBuffer[9] == 0x52 && p_byteBuffer[10] == 0x44) {
                p_intFileTypeID = 24;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches an eleven-byte run and returns itr + 11, just after it. The inclusive bound
        /// Length - 11 makes itr + 10 the last byte read, so the offset is at most Length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsVCFTrailerFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr <= p_byteBuffer.Length - 11; itr++) {
                    if ((p_byteBuffer[itr] == 0x45 && p_byteBuffer[itr + 1] == 0x4E && p_byteBuffer[itr + 2] == 0x44 && p_byteBuffer[itr + 3] == 0x3A &&
                        p_byteBuffer[itr + 4] == 0x56 && p_byteBuffer[itr + 5] == 0x43 && p_byteBuffer[itr + 6] == 0x41 && p_byteBuffer[itr + 7] == 0x52 &&
                        p_byteBuffer[itr + 8] == 0x44 && p_byteBuffer[itr + 9] == 0x0D) && p_byteBuffer[itr + 10] == 0x0A) {
                        OffsetFromStart = itr + 11;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 11.
                OffsetFromStart = itr + 11;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Six bytes at 0, type 25.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRTFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x7b && p_byteBuffer[1] == 0x5c && p_byteBuffer[2] == 0x72 && p_byteBuffer[3] == 0x74 &&
                p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x31) {
                p_intFileTypeID = 25;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a six-byte run and returns the index just after it: a run at 900 gives 906. The
        /// first occurrence in the buffer wins, wherever it lies.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRTFTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr <= p_byteBuffer.Length - 6; itr++) {
                    if (p_byteBuffer[itr] == 0x5c && p_byteBuffer[itr + 1] == 0x70 && p_byteBuffer[itr + 2] == 0x61 &&
                        p_byteBuffer[itr + 3] == 0x72 && p_byteBuffer[itr + 4] == 0x20 && p_byteBuffer[itr + 5] == 0x7d) {
                        OffsetFromStart = itr + 6;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 6.
                OffsetFromStart = itr + 6;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Exact five-byte compare at index 0 only; nothing before the pattern is skipped. Type 26.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsHTMLSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x3C && p_byteBuffer[1] == 0x68 && p_byteBuffer[2] == 0x74 && p_byteBuffer[3] == 0x6D && p_byteBuffer[4] == 0x6C) {
                p_intFileTypeID = 26;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a seven-byte run and returns the index just after it, at most Length. The first
        /// occurrence wins.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsHTMLTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 7; itr++) {
                    if (p_byteBuffer[itr] == 0x3C && p_byteBuffer[itr + 1] == 0x2F && p_byteBuffer[itr + 2] == 0x68 && p_byteBuffer[itr + 3] == 0x74 &&
                        p_byteBuffer[itr + 4] == 0x6D && p_byteBuffer[itr + 5] == 0x6C && p_byteBuffer[itr + 6] == 0x3E) {
                        OffsetFromStart = itr + 7;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Three fixed bytes, then GetLowerNibble of byte 3 must equal 0xB, so any byte 3 from 0xB0
        /// to 0xBF passes. Type 20. Not in the IsRawDataFound chain, though CheckTrailerSignature
        /// handles ID 20.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMPEGSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x00 && p_byteBuffer[1] == 0x00 && p_byteBuffer[2] == 0x01 && GetLowerNibble(p_byteBuffer[3]) == 0xB) {
                p_intFileTypeID = 20;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a four-byte run and returns itr + 4, just after it. The bound Length - 3 keeps
        /// itr + 3 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMPEGTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr < p_byteBuffer.Length - 3; itr++) {
                    if (p_byteBuffer[itr] == 0x00 && p_byteBuffer[itr + 1] == 0x00 && p_byteBuffer[itr + 2] == 0x01 &&
                        p_byteBuffer[itr + 3] == 0xB7) {
                        OffsetFromStart = itr + 4;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 30.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDMGSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x78 && p_byteBuffer[1] == 0x01 && p_byteBuffer[2] == 0x63 && p_byteBuffer[3] == 0x60) {
                p_intFileTypeID = 30;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Finds a four-byte tag and returns the position 512 bytes after the tag's first byte, a
        /// fixed distance not read from the data. A tag at 4000 in a 4096-byte buffer gives 4512,
        /// past the buffer end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDMGTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 4; itr++) {
                    if (p_byteBuffer[itr] == 0x6B && p_byteBuffer[itr + 1] == 0x6F && p_byteBuffer[itr + 2] == 0x6C && p_byteBuffer[itr + 3] == 0x79) {
                        OffsetFromStart = itr + 512;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// First tests bytes 4 to 7 for a fixed tag and the bytes from 8 for one of six patterns,
        /// giving ID 31, 33, 34, 35, 36 or 40. Any match zeroes both counters and m_isMOOV. It then
        /// walks the boxes from offset 0, adding each length into m_TotalfileSize, and sets
        /// m_isMOOV when a box fits its pattern. The walk can turn a header match into false. In
        /// that case p_intFileTypeID keeps the matched ID, but IsRawDataFound goes on and the next
        /// check overwrites it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsftypBasedSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;

            if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x69 && p_byteBuffer[9] == 0x73 && p_byteBuffer[10] == 0x6f && p_byteBuffer[11] == 0x6d) {
                p_intFileTypeID = 31;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            } else if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x33 && p_byteBuffer[9] == 0x67 && p_byteBuffer[10] == 0x32) {
                p_intFileTypeID = 33;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            } else if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x71 && p_byteBuffer[9] == 0x74) {
                p_intFileTypeID = 34;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            } else if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x4d && p_byteBuffer[9] == 0x34 && p_byteBuffer[10] == 0x56) {
                p_intFileTypeID = 35;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            } else if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x4d && p_byteBuffer[9] == 0x34 && p_byteBuffer[10] == 0x41) {
                p_intFileTypeID = 36;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            } else if (p_byteBuffer[4] == 0x66 && p_byteBuffer[5] == 0x74 && p_byteBuffer[6] == 0x79 && p_byteBuffer[7] == 0x70 &&
                p_byteBuffer[8] == 0x33 && p_byteBuffer[9] == 0x67 && p_byteBuffer[10] == 0x70) {
                p_intFileTypeID = 40;
                m_TotalfileSize = 0;
                m_TotalBytesRead = 0;
                m_isMOOV = false;
                result = true;
            }

            if (result) {
                int iNextIndex = 0;
                int iCounter = 0;


                // Each pass reads the 32-bit value at iNextIndex through
                // Utilities.BigEndianConverter.ToUInt32 and adds it to m_TotalfileSize, which
                // becomes the next box start. Example: a value of 32 at index 0 and 4096 at index
                // 32 move the walk to 32 and then to 4128, ending it for a 4096-byte buffer. The
                // condition keeps iNextIndex below Length - 15, so the reads up to iNextIndex + 15
                // stay inside.
                for (; m_TotalfileSize < p_byteBuffer.Length - 15;) {
                    m_TotalfileSize += Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, iNextIndex);
                    iCounter++;
                    // A zero length leaves iNextIndex where it is, so the same box is read again
                    // until the pass count runs out. Only five passes can test the pattern; a
                    // sixth pass returns false before its test.
                    if (m_TotalfileSize < 0 || iCounter > 5) { return false; }

                    // The pattern is tested at the box start plus 4 to 7 and plus 11 to 15, while
                    // bytes 8 to 10 are not read. m_isMOOV stays set after this method returns,
                    // for IsftypBasedTrailerSignatureFound.
                    if (p_byteBuffer[iNextIndex + 4] == 0x6d && p_byteBuffer[iNextIndex + 5] == 0x6f && p_byteBuffer[iNextIndex + 6] == 0x6f && p_byteBuffer[iNextIndex + 7] == 0x76 &&
                     p_byteBuffer[iNextIndex + 11] == 0x6c && p_byteBuffer[iNextIndex + 12] == 0x6d && p_byteBuffer[iNextIndex + 13] == 0x76 && p_byteBuffer[iNextIndex + 14] == 0x68 && p_byteBuffer[iNextIndex + 15] == 0x64) {
                        m_isMOOV = true;
                        ErrorLogger.Error("Mp4 MOOV based signature found!");
                        break;
                    }

                    iNextIndex = (int)m_TotalfileSize;
                }
            }

            return result;
        }

        /// <summary>
        /// Depends on m_isMOOV from the most recent IsftypBasedSignatureFound call: when set it
        /// searches from index 0 for one four-byte tag, otherwise for another. The four bytes just
        /// before the tag are read as a 32-bit length, and the offset is that length plus the tag's
        /// index: a tag at 100 with length 5000 gives 5100. The inclusive bound Length - 4 keeps
        /// the tag reads inside. A tag in the first four bytes puts the length read at a negative
        /// index.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsftypBasedTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                if (m_isMOOV) {
                    for (int Btr = 0; Btr <= p_byteBuffer.Length - 4; Btr++) {
                        if (p_byteBuffer[Btr] == 0x6d && p_byteBuffer[Btr + 1] == 0x64 && p_byteBuffer[Btr + 2] == 0x61 && p_byteBuffer[Btr + 3] == 0x74) {
                            OffsetFromStart = (int)Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, Btr - 4) + Btr;
                            result = true;
                            break;
                        }
                    }
                } else {
                    for (int Btr = 0; Btr <= p_byteBuffer.Length - 4; Btr++) {
                        if (p_byteBuffer[Btr] == 0x6d && p_byteBuffer[Btr + 1] == 0x6f && p_byteBuffer[Btr + 2] == 0x6f && p_byteBuffer[Btr + 3] == 0x76) {
                            OffsetFromStart = (int)Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, Btr - 4) + Btr;
                            result = true;
                            break;
                        }
                    }
                }

            } catch (Exception exp) {
                // The message and the stack trace are logged as two separate entries, and the
                // method returns false.
                ErrorLogger.Error(exp.Message);
                ErrorLogger.Error(exp.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 38.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWmvBasedSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x30 && p_byteBuffer[1] == 0x26 && p_byteBuffer[2] == 0xB2 && p_byteBuffer[3] == 0x75) {
                p_intFileTypeID = 38;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a thirteen-byte run and reads the 16-bit value right after it with
        /// System.BitConverter.ToUInt16, which uses the machine's byte order. The result is that
        /// value minus 16 plus itr + 13: a match at 200 followed by 50 gives 50 - 16 + 213 = 247.
        /// When fewer than two bytes follow the run, that read throws, and the catch returns false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWMVTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 13; itr++) {
                    if (p_byteBuffer[itr] == 0x33 && p_byteBuffer[itr + 1] == 0xB1 && p_byteBuffer[itr + 2] == 0xE5 &&
                        p_byteBuffer[itr + 3] == 0xCF && p_byteBuffer[itr + 4] == 0x11 && p_byteBuffer[itr + 5] == 0x89 &&
                        p_byteBuffer[itr + 6] == 0xF4 && p_byteBuffer[itr + 7] == 0x00 && p_byteBuffer[itr + 8] == 0xA0 &&
                        p_byteBuffer[itr + 9] == 0xC9 && p_byteBuffer[itr + 10] == 0x03 && p_byteBuffer[itr + 11] == 0x49 &&
                        p_byteBuffer[itr + 12] == 0xCB) {
                        OffsetFromStart = System.BitConverter.ToUInt16(p_byteBuffer, itr + 13) - 16 + itr + 13;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Tests bytes 1 to 3 and 9 to 11, leaving byte 0 and bytes 4 to 8 free. Type 39. Not in
        /// the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMRWBasedSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[1] == 0x4D && p_byteBuffer[2] == 0x52 && p_byteBuffer[3] == 0x4D &&
                p_byteBuffer[9] == 0x50 && p_byteBuffer[10] == 0x52 && p_byteBuffer[11] == 0x44) {
                p_intFileTypeID = 39;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Same first four bytes as IsWAVSignatureFound, with different bytes at 8 to 11, giving
        /// type 41. Not in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsANISignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x52 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 &&
                p_byteBuffer[3] == 0x46 && p_byteBuffer[8] == 0x41 && p_byteBuffer[9] == 0x43 &&
                p_byteBuffer[10] == 0x4F && p_byteBuffer[11] == 0x4E) {
                p_intFileTypeID = 41;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 42.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAUSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x2E && p_byteBuffer[1] == 0x73 && p_byteBuffer[2] == 0x6E && p_byteBuffer[3] == 0x64) {
                p_intFileTypeID = 42;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Three bytes at 0, type 43. Not in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsSWFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x46 && p_byteBuffer[1] == 0x57 && p_byteBuffer[2] == 0x53) {
                p_intFileTypeID = 43;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests bytes 0 to 3 and 8 to 10; bytes 4 to 7 and byte 11 are free, so headers that
        /// differ at byte 11 all give 44.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAIFFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x46 && p_byteBuffer[1] == 0x4F && p_byteBuffer[2] == 0x52 &&
                p_byteBuffer[3] == 0x4D && p_byteBuffer[8] == 0x41 && p_byteBuffer[9] == 0x49 &&
                p_byteBuffer[10] == 0x46) {
                p_intFileTypeID = 44;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 45.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWMFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xD7 && p_byteBuffer[1] == 0xCD && p_byteBuffer[2] == 0xC6 && p_byteBuffer[3] == 0x9A) {
                p_intFileTypeID = 45;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests itr, itr + 1 and itr + 4 to itr + 9, skipping itr + 2 and itr + 3, and returns itr
        /// + 10, just after the run: a run at 600 gives 610. The inclusive bound Length - 10 keeps
        /// itr + 9 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsWMFTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 10; itr++) {
                    if (p_byteBuffer[itr] == 0xF0 && p_byteBuffer[itr + 1] == 0x1 &&
                        p_byteBuffer[itr + 4] == 0x3 && p_byteBuffer[itr + 5] == 0x0 &&
                        p_byteBuffer[itr + 6] == 0x0 && p_byteBuffer[itr + 7] == 0x0 &&
                        p_byteBuffer[itr + 8] == 0x0 && p_byteBuffer[itr + 9] == 0x0) {
                        OffsetFromStart = itr + 10;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Accepts a four-byte tag at 0, or at any index from 1 to 346, so up to 346 bytes may come
        /// before it. The index-0 test is outside the try and needs at least four bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsSVGSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x3C && p_byteBuffer[1] == 0x73 && p_byteBuffer[2] == 0x76 && p_byteBuffer[3] == 0x67) {
                p_intFileTypeID = 46;
                result = true;
            } else {
                try {
                    // The scan reads up to index 349. A buffer shorter than 350 bytes with no
                    // earlier match throws here, and the catch reports a miss.
                    for (int itr = 1; itr <= 346; itr++) {
                        if (p_byteBuffer[itr] == 0x3C && p_byteBuffer[itr + 1] == 0x73 && p_byteBuffer[itr + 2] == 0x76 && p_byteBuffer[itr + 3] == 0x67) {
                            p_intFileTypeID = 46;
                            result = true;
                            break;
                        }
                    }


                } catch (Exception exp) {
                    ErrorLogger.Error(exp);
                }
            }
            return result;
        }

        /// <summary>
        /// Matches a six-byte run and returns itr + 7, one byte past the run whatever that byte
        /// holds: 1200 gives 1207. With the inclusive bound Length - 6, the offset can be one past
        /// the buffer length.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsSVGTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 6; itr++) {
                    if (p_byteBuffer[itr] == 0x3C && p_byteBuffer[itr + 1] == 0x2F && p_byteBuffer[itr + 2] == 0x73 &&
                        p_byteBuffer[itr + 3] == 0x76 && p_byteBuffer[itr + 4] == 0x67 && p_byteBuffer[itr + 5] == 0x3E) {
                        OffsetFromStart = itr + 7;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }

            return result;
        }

        /// <summary>
        /// Tests only bytes 8 to 10, so bytes 0 to 7 can hold anything. Type 47. Not in the
        /// IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsCDRSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[8] == 0x43 && p_byteBuffer[9] == 0x44 && p_byteBuffer[10] == 0x52) {
                p_intFileTypeID = 47;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Two headers give 49: a four-byte one, or a 20-byte one. The 20-byte header shares its
        /// first ten bytes with IsPSSignatureFound's header and differs from byte 10, so the two
        /// never match the same buffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEPSSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xc5 && p_byteBuffer[1] == 0xd0 && p_byteBuffer[2] == 0xd3 && p_byteBuffer[3] == 0xc6) {
                p_intFileTypeID = 49;
                result = true;
            } else if (p_byteBuffer[0] == 0x25 && p_byteBuffer[1] == 0x21 && p_byteBuffer[2] == 0x50 && p_byteBuffer[3] == 0x53 &&
                p_byteBuffer[4] == 0x2d && p_byteBuffer[5] == 0x41 && p_byteBuffer[6] == 0x64 && p_byteBuffer[7] == 0x6F &&
                p_byteBuffer[8] == 0x62 && p_byteBuffer[9] == 0x65 && p_byteBuffer[10] == 0x2d && p_byteBuffer[11] == 0x33 &&
                p_byteBuffer[12] == 0x2e && p_byteBuffer[13] == 0x30 && p_byteBuffer[14] == 0x20 && p_byteBuffer[15] == 0x45 &&
                p_byteBuffer[16] == 0x50 && p_byteBuffer[17] == 0x53 && p_byteBuffer[18] == 0x46 && p_byteBuffer[19] == 0x2d) {
                p_intFileTypeID = 49;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Three alternatives are tested at each position in the order written, and the first hit
        /// in scan order wins. The first needs four bytes at itr and four at itr + 13 and gives itr
        /// + 181. The second needs an eight-byte run and gives itr + 50. The third needs a
        /// four-byte run and gives itr + 4, just after it. The 181 and 50 are fixed, not read from
        /// the data: a first-form match at 4000 gives 4181, possibly past the buffer end. The bound
        /// Length - 17 keeps itr + 16 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEPSTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 17; itr++) {
                    if (p_byteBuffer[itr] == 0x38 && p_byteBuffer[itr + 1] == 0x42 && p_byteBuffer[itr + 2] == 0x49 &&
                        p_byteBuffer[itr + 3] == 0x4D && p_byteBuffer[itr + 13] == 0x50 && p_byteBuffer[itr + 14] == 0x61 &&
                        p_byteBuffer[itr + 15] == 0x74 && p_byteBuffer[itr + 16] == 0x68) {
                        OffsetFromStart = itr + 181;
                        result = true;
                        break;
                    } else if (p_byteBuffer[itr] == 0x54 && p_byteBuffer[itr + 1] == 0x72 && p_byteBuffer[itr + 2] == 0x61 &&
                        p_byteBuffer[itr + 3] == 0x69 && p_byteBuffer[itr + 4] == 0x6c && p_byteBuffer[itr + 5] == 0x65 &&
                        p_byteBuffer[itr + 6] == 0x72 && p_byteBuffer[itr + 7] == 0x0A) {
                        OffsetFromStart = itr + 50;
                        result = true;
                        break;
                    } else if (p_byteBuffer[itr] == 0x45 && p_byteBuffer[itr + 1] == 0x4F && p_byteBuffer[itr + 2] == 0x46 &&
                        p_byteBuffer[itr + 3] == 0x0A) {
                        OffsetFromStart = itr + 4;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// On a miss this sets the ID to 0, not 3 as the other header checks do. Its first branch
        /// accepts any buffer whose first four bytes match the start shared by the PS and EPS
        /// headers. Its second branch needs the PDF header plus nine bytes at 26 to 34. Both give
        /// 48, which CheckTrailerSignature sends to the PDF search. Not in the IsRawDataFound
        /// chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAISignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 0;
            if (p_byteBuffer[0] == 0x25 && p_byteBuffer[1] == 0x21 && p_byteBuffer[2] == 0x50 && p_byteBuffer[3] == 0x53) {
                p_intFileTypeID = 48;
                result = true;
            } else if (p_byteBuffer[0] == 0x25 && p_byteBuffer[1] == 0x50 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x46 &&
                p_byteBuffer[26] == 0x2F && p_byteBuffer[27] == 0x4D && p_byteBuffer[28] == 0x65 && p_byteBuffer[29] == 0x74 &&
                p_byteBuffer[30] == 0x61 && p_byteBuffer[31] == 0x64 && p_byteBuffer[32] == 0x61 && p_byteBuffer[33] == 0x74 &&
                p_byteBuffer[34] == 0x61) {
                p_intFileTypeID = 48;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests a four-byte tag at 0 and another at 14. A match zeroes both counters so that
        /// IsMIDITrailerSignatureFound starts a new walk. It must therefore run before the first
        /// end-marker call for each new stream; otherwise leftover counter values shift every
        /// position that walk computes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMIDISignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x4D && p_byteBuffer[1] == 0x54 && p_byteBuffer[2] == 0x68 && p_byteBuffer[3] == 0x64 &&
                p_byteBuffer[14] == 0x4D && p_byteBuffer[15] == 0x54 && p_byteBuffer[16] == 0x72 && p_byteBuffer[17] == 0x6B) {
                p_intFileTypeID = 50;
                m_TotalBytesRead = 0;
                m_TotalfileSize = 0;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Walks chunks across consecutive buffers using both shared counters. The first loop runs
        /// only while m_TotalfileSize is below this buffer's length and follows chunks from index
        /// 0. At either tag, itr moves 4 bytes, the 32-bit length there is read, and
        /// m_TotalfileSize becomes length + 4 + itr, the end of that chunk. Example: a chunk of
        /// length 6 at 0 gives 6 + 4 + 4 = 14, then a track of length 100 at 14 gives 100 + 4 + 18
        /// = 122. Any other bytes at itr end this loop.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMIDITrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0; ;
            while (m_TotalfileSize < p_byteBuffer.Length) {
                if ((p_byteBuffer[itr] == 0x4D && p_byteBuffer[itr + 1] == 0x54 && p_byteBuffer[itr + 2] == 0x68 && p_byteBuffer[itr + 3] == 0x64) ||
                    p_byteBuffer[itr] == 0x4D && p_byteBuffer[itr + 1] == 0x54 && p_byteBuffer[itr + 2] == 0x72 && p_byteBuffer[itr + 3] == 0x6B) {
                    itr = itr + 4;
                    m_TotalfileSize = Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, itr) + 4 + itr;
                    itr = (int)m_TotalfileSize;
                } else {
                    break;
                }
            }
            // After this buffer's length is added, the second loop runs while the running end lies
            // within the bytes read so far. Subtracting the start of this buffer (m_TotalBytesRead
            // - Length) turns that end into an index here. Example: a track of length 5000 at 122
            // ends at 5130; the first 4096-byte buffer returns false because 4096 is not above
            // 5130. On the next 4096-byte buffer, m_TotalBytesRead is 8192 and itr is 5130 - 4096
            // = 1034.
            m_TotalBytesRead = m_TotalBytesRead + p_byteBuffer.Length;
            while (m_TotalBytesRead > m_TotalfileSize) {
                itr = (int)m_TotalBytesRead - p_byteBuffer.Length;
                itr = (int)m_TotalfileSize - itr;
                // Another track tag at that index extends the walk to the end of that track. Any
                // other bytes there mark the end of the file, and OffsetFromStart is that index,
                // 1034 in the example. There is no try here: a read past the buffer throws to
                // CheckTrailerSignature, which returns false.
                if (p_byteBuffer[itr] == 0x4D && p_byteBuffer[itr + 1] == 0x54 && p_byteBuffer[itr + 2] == 0x72 && p_byteBuffer[itr + 3] == 0x6B) {
                    itr = itr + 4;
                    m_TotalfileSize = Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, itr) + 4 + itr;
                    itr = (int)m_TotalfileSize;
                } else {
                    OffsetFromStart = itr;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 51.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsVQFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x54 && p_byteBuffer[1] == 0x57 && p_byteBuffer[2] == 0x49 && p_byteBuffer[3] == 0x4E) {
                p_intFileTypeID = 51;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Tests bytes 1 to 5 and never reads byte 0, so the five-byte run at index 1 matches
        /// whatever comes before it. Type 54.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsISOSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[1] == 0x43 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x30 && p_byteBuffer[4] == 0x30 && p_byteBuffer[5] == 0x31) {
                p_intFileTypeID = 54;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 56. A match zeroes both counters for IsMXFTrailerSignatureFound,
        /// so it must run before that walk for each new stream. Not in the IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMXFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x06 && p_byteBuffer[1] == 0x0E && p_byteBuffer[2] == 0x2B && p_byteBuffer[3] == 0x34) {
                m_TotalBytesRead = 0;
                m_TotalfileSize = 0;
                p_intFileTypeID = 56;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Walks partitions across consecutive buffers with the shared counters, and has no try, so
        /// read errors go to CheckTrailerSignature. The first loop reads a 32-bit value at index 48
        /// and adds it to m_TotalfileSize. The next read is at the new total, not at 48 plus it.
        /// Example: 1000 at index 48 and 3500 at index 1000 give totals 1000 and then 4500, which
        /// ends the loop for a 4096-byte buffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMXFTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 48;

            while (m_TotalfileSize < p_byteBuffer.Length) {
                long partSize = Utilities.BigEndianConverter.ToUInt32(p_byteBuffer, itr);
                // A zero value returns false at once; the next read would be at the same index, so
                // the loop could not advance.
                if (partSize == 0) { return false; }
                m_TotalfileSize += partSize;
                if (m_TotalfileSize < 0) { return false; }
                itr = (int)m_TotalfileSize;
            }
            m_TotalBytesRead = m_TotalBytesRead + p_byteBuffer.Length;
            // The added 30 lets the loop run while the running end lies up to 29 bytes past the
            // bytes read so far; an index that falls past this buffer makes the read throw. The
            // end is turned into an index here the same way as in the MIDI walk. If the four-byte
            // key is there, itr moves 16 bytes, and the bytes at itr + 1 to itr + 3 form a 24-bit
            // big-endian length. That length, plus 20, is added to the running end.
            while (m_TotalBytesRead + 30 > m_TotalfileSize) {
                itr = (int)m_TotalBytesRead - p_byteBuffer.Length;
                itr = (int)m_TotalfileSize - itr;
                if (p_byteBuffer[itr] == 0x06 && p_byteBuffer[itr + 1] == 0x0E && p_byteBuffer[itr + 2] == 0x2B && p_byteBuffer[itr + 3] == 0x34) {
                    itr = itr + 16;
                    // Example: bytes 0x00, 0x01, 0x00 give 0 + 256 + 0 = 256, so the running end
                    // grows by 256 + 20 = 276 from the key's position.
                    m_TotalfileSize = m_TotalfileSize + ((long)p_byteBuffer[itr + 1] << 16) + ((long)p_byteBuffer[itr + 2] << 8) + p_byteBuffer[itr + 3];
                    m_TotalfileSize = m_TotalfileSize + 20;
                    itr = (int)m_TotalfileSize;
                } else {
                    // Any bytes other than the key mark the end of the file, and that buffer index
                    // is the result.
                    OffsetFromStart = itr;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Both branches need the same five bytes at 0. The first also needs three bytes at 8 to 10
        /// and gives 58; otherwise the shorter test gives 57. Because the longer test comes first,
        /// 58 wins when both hold. Only 58 has a case in CheckTrailerSignature. Not in the
        /// IsRawDataFound chain.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRASignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x2E && p_byteBuffer[1] == 0x72 && p_byteBuffer[2] == 0x61 && p_byteBuffer[3] == 0xFD &&
            p_byteBuffer[4] == 0x00 && p_byteBuffer[8] == 0x2E && p_byteBuffer[9] == 0x72 && p_byteBuffer[10] == 0x61) {
                p_intFileTypeID = 58;
                result = true;
            } else if (p_byteBuffer[0] == 0x2E && p_byteBuffer[1] == 0x72 && p_byteBuffer[2] == 0x61 && p_byteBuffer[3] == 0xFD &&
            p_byteBuffer[4] == 0x00) {
                p_intFileTypeID = 57;
                result = true;
            }
            return result;
        }


        /// <summary>
        /// Finds a four-byte tag and reads the 16-bit length after it through
        /// Utilities.BigEndianConverter.ToUInt16. It returns length + 4 + itr: a tag at 300 with
        /// length 40 gives 344. The inclusive bound Length - 13 leaves room for the two-byte read
        /// at itr + 4.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRATrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr <= p_byteBuffer.Length - 13; itr++) {
                    if (p_byteBuffer[itr] == 0x52 && p_byteBuffer[itr + 1] == 0x61 && p_byteBuffer[itr + 2] == 0x54 &&
                    p_byteBuffer[itr + 3] == 0x43) {
                        OffsetFromStart = Utilities.BigEndianConverter.ToUInt16(p_byteBuffer, itr + 4) + 4 + itr;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Six bytes at 0, type 60.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool Is7ZSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x37 && p_byteBuffer[1] == 0x7A && p_byteBuffer[2] == 0xBC && p_byteBuffer[3] == 0xAF &&
                p_byteBuffer[4] == 0x27 && p_byteBuffer[5] == 0x1C) {
                p_intFileTypeID = 60;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Five bytes at 0, type 61.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsTARSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xFD && p_byteBuffer[1] == 0x37 && p_byteBuffer[2] == 0x7A && p_byteBuffer[3] == 0x58 &&
                p_byteBuffer[4] == 0x5A) {
                p_intFileTypeID = 61;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Matches two bytes followed by four zeros and returns itr + 5, the index of the last
        /// matched zero: a match at 800 gives 805. The bound Length - 6 keeps itr + 5 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsTARTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr < p_byteBuffer.Length - 6; itr++) {
                    if (p_byteBuffer[itr] == 0x59 && p_byteBuffer[itr + 1] == 0x5A && p_byteBuffer[itr + 2] == 0x00 && p_byteBuffer[itr + 3] == 0x00 &&
                        p_byteBuffer[itr + 4] == 0x00 && p_byteBuffer[itr + 5] == 0x00) {
                        OffsetFromStart = itr + 5;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Two fixed bytes at 0, then bytes 12 to 15 must equal bytes 16 to 19. That is a repeated
        /// four-byte value rather than fixed content, so any repeated value passes, including all
        /// zeros. Reads up to index 19.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsARJSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x60 && p_byteBuffer[1] == 0xea &&
            p_byteBuffer[12] == p_byteBuffer[16] && p_byteBuffer[13] == p_byteBuffer[17] &&
            p_byteBuffer[14] == p_byteBuffer[18] && p_byteBuffer[15] == p_byteBuffer[19]) {
                p_intFileTypeID = 62;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Looks for the same two header bytes followed by six zeros and returns itr + 4, inside
        /// the zero run: a match at 700 gives 704. The bound Length - 8 keeps itr + 7 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsARJTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;

            try {

                for (itr = 1; itr < p_byteBuffer.Length - 8; itr++) {
                    if (p_byteBuffer[itr] == 0x60 && p_byteBuffer[itr + 1] == 0xea && p_byteBuffer[itr + 2] == 0x00 && p_byteBuffer[itr + 3] == 0x00 &&
                        p_byteBuffer[itr + 4] == 0x00 && p_byteBuffer[itr + 5] == 0x00 && p_byteBuffer[itr + 6] == 0x00 && p_byteBuffer[itr + 7] == 0x00) {
                        OffsetFromStart = itr + 4;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 4.
                OffsetFromStart = itr + 4;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Nineteen bytes at 0, type 63. Shares its first thirteen bytes with IsACCDBSignatureFound
        /// and differs at bytes 13 to 15. Both IDs use IsMDBTrailerSignatureFound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMDBSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x00 && p_byteBuffer[1] == 0x01 && p_byteBuffer[2] == 0x00 &&
                p_byteBuffer[3] == 0x00 && p_byteBuffer[4] == 0x53 && p_byteBuffer[5] == 0x74 &&
                p_byteBuffer[6] == 0x61 && p_byteBuffer[7] == 0x6E && p_byteBuffer[8] == 0x64 &&
                p_byteBuffer[9] == 0x61 && p_byteBuffer[10] == 0x72 && p_byteBuffer[11] == 0x64 &&
                p_byteBuffer[12] == 0x20 && p_byteBuffer[13] == 0x4A && p_byteBuffer[14] == 0x65 &&
                p_byteBuffer[15] == 0x74 && p_byteBuffer[16] == 0x20 && p_byteBuffer[17] == 0x44 && p_byteBuffer[18] == 0x42) {
                p_intFileTypeID = 63;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Two alternatives are tested at each position. The first needs seven fixed bytes, and
        /// each of the four bytes at itr + 13 to itr + 16 must differ from its own given value; all
        /// four must differ. It returns itr + 4. The second needs one byte at itr and four at itr +
        /// 8 to itr + 11, and returns itr + 64, which can lie past the buffer end. The bound Length
        /// - 16 keeps itr + 16 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsMDBTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            try {
                for (int itr = 1; itr < p_byteBuffer.Length - 16; itr++) {
                    if (p_byteBuffer[itr] == 0x06 && p_byteBuffer[itr + 1] == 0x00 && p_byteBuffer[itr + 2] == 0x02 && p_byteBuffer[itr + 3] == 0x00 &&
                        p_byteBuffer[itr + 4] == 0x03 && p_byteBuffer[itr + 5] == 0x00 && p_byteBuffer[itr + 6] == 0x07 && p_byteBuffer[itr + 13] != 0x4D &&
                        p_byteBuffer[itr + 14] != 0x00 && p_byteBuffer[itr + 15] != 0x53 && p_byteBuffer[itr + 16] != 0x00) {
                        OffsetFromStart = itr + 4;
                        result = true;
                        break;
                    } else if (p_byteBuffer[itr] == 0x1E && p_byteBuffer[itr + 8] == 0xFE && p_byteBuffer[itr + 9] == 0x01 && p_byteBuffer[itr + 10] == 0x00 && p_byteBuffer[itr + 11] == 0x00) {
                        OffsetFromStart = itr + 64;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as a miss, with the offset left at its last value.
                result = false;
                ErrorLogger.Error(exp);
            }
            return result;
        }


        /// <summary>
        /// Same layout as IsMDBSignatureFound with different bytes at 13 to 15, giving 69.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsACCDBSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x00 && p_byteBuffer[1] == 0x01 && p_byteBuffer[2] == 0x00 &&
                p_byteBuffer[3] == 0x00 && p_byteBuffer[4] == 0x53 && p_byteBuffer[5] == 0x74 &&
                p_byteBuffer[6] == 0x61 && p_byteBuffer[7] == 0x6E && p_byteBuffer[8] == 0x64 &&
                p_byteBuffer[9] == 0x61 && p_byteBuffer[10] == 0x72 && p_byteBuffer[11] == 0x64 &&
                p_byteBuffer[12] == 0x20 && p_byteBuffer[13] == 0x41 && p_byteBuffer[14] == 0x43 &&
                p_byteBuffer[15] == 0x45 && p_byteBuffer[16] == 0x20 && p_byteBuffer[17] == 0x44 && p_byteBuffer[18] == 0x42) {
                result = true;
                p_intFileTypeID = 69;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0. It returns 64, the same ID as IsEDBSignatureFound. Neither is in the
        /// IsRawDataFound chain, and 64 has no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsRPMSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xED && p_byteBuffer[1] == 0xAB && p_byteBuffer[2] == 0xEE && p_byteBuffer[3] == 0xDB) {
                p_intFileTypeID = 64;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 64, shared with IsRPMSignatureFound.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsEDBSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xEF && p_byteBuffer[1] == 0xCD && p_byteBuffer[2] == 0xAB && p_byteBuffer[3] == 0x89) {
                p_intFileTypeID = 64;
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Sixteen bytes at 0, the last one zero, type 66. ID 66 has no case in
        /// CheckTrailerSignature, which returns false for it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsSQLITESignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x53 && p_byteBuffer[1] == 0x51 && p_byteBuffer[2] == 0x4C && p_byteBuffer[3] == 0x69 &&
                p_byteBuffer[4] == 0x74 && p_byteBuffer[5] == 0x65 && p_byteBuffer[6] == 0x20 && p_byteBuffer[7] == 0x66 &&
                p_byteBuffer[8] == 0x6F && p_byteBuffer[9] == 0x72 && p_byteBuffer[10] == 0x6D && p_byteBuffer[11] == 0x61 &&
                p_byteBuffer[12] == 0x74 && p_byteBuffer[13] == 0x20 && p_byteBuffer[14] == 0x33 && p_byteBuffer[15] == 0x00) {
                result = true;
                p_intFileTypeID = 66;
            }
            return result;
        }

        /// <summary>
        /// Six bytes at 0, type 68, with no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsNSFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x1A && p_byteBuffer[1] == 0x00 && p_byteBuffer[2] == 0x00 && p_byteBuffer[3] == 0x04 && p_byteBuffer[4] == 0x00 && p_byteBuffer[5] == 0x00) {
                result = true;
                p_intFileTypeID = 68;
            }
            return result;
        }

        /// <summary>
        /// After a four-byte header, scans positions 0 to 99 for an eight-byte run, giving 70. The
        /// reads reach index 106 with no try, so a buffer under 107 bytes with this header throws
        /// out of IsRawDataFound. With the header but no run, the result is false and the chain
        /// goes on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsMKVSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x1A && p_byteBuffer[1] == 0x45 && p_byteBuffer[2] == 0xDF && p_byteBuffer[3] == 0xA3) {
                for (int i = 0; i < 100; i++) {
                    if (p_byteBuffer[i] == 0x6D && p_byteBuffer[i + 1] == 0x61 && p_byteBuffer[i + 2] == 0x74 && p_byteBuffer[i + 3] == 0x72 &&
                        p_byteBuffer[i + 4] == 0x6F && p_byteBuffer[i + 5] == 0x73 && p_byteBuffer[i + 6] == 0x6B && p_byteBuffer[i + 7] == 0x61) {
                        result = true;
                        p_intFileTypeID = 70;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Handles the two header byte orders in separate blocks, and the two headers cannot both
        /// match. Each block scans the whole buffer for a 17-byte run (91 or 92) or a 6-byte run
        /// (93 or 94), keeping the first hit in scan order. With no hit it falls back to 71 or 72,
        /// so a matching header always gives true. The bound Length - 16 keeps i + 16 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsTIFFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            try {
                if (p_byteBuffer[0] == 0x4D && p_byteBuffer[1] == 0x4D && p_byteBuffer[2] == 0x00 && p_byteBuffer[3] == 0x2A) {
                    for (int i = 0; i < p_byteBuffer.Length - 16; i++) {
                        if (p_byteBuffer[i] == 0x4E && p_byteBuffer[i + 1] == 0x49 && p_byteBuffer[i + 2] == 0x4B && p_byteBuffer[i + 3] == 0x4F &&
                         p_byteBuffer[i + 4] == 0x4E && p_byteBuffer[i + 5] == 0x20 && p_byteBuffer[i + 6] == 0x43 && p_byteBuffer[i + 7] == 0x4F &&
                         p_byteBuffer[i + 8] == 0x52 && p_byteBuffer[i + 9] == 0x50 && p_byteBuffer[i + 10] == 0x4F && p_byteBuffer[i + 11] == 0x52 &&
                         p_byteBuffer[i + 12] == 0x41 && p_byteBuffer[i + 13] == 0x54 && p_byteBuffer[i + 14] == 0x49 && p_byteBuffer[i + 15] == 0x4F && p_byteBuffer[i + 16] == 0x4E) {
                            result = true;
                            p_intFileTypeID = 91;
                            break;
                        } else if (p_byteBuffer[i] == 0x50 && p_byteBuffer[i + 1] == 0x45 && p_byteBuffer[i + 2] == 0x4E && p_byteBuffer[i + 3] == 0x54 &&
                            p_byteBuffer[i + 4] == 0x41 && p_byteBuffer[i + 5] == 0x58) {
                            result = true;
                            p_intFileTypeID = 93;
                            break;
                        }
                    }
                    if (!result) {
                        result = true;
                        p_intFileTypeID = 71;
                    }
                }

                if (p_byteBuffer[0] == 0x49 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x2A && p_byteBuffer[3] == 0x00) {
                    for (int i = 0; i < p_byteBuffer.Length - 16; i++) {
                        if (p_byteBuffer[i] == 0x4E && p_byteBuffer[i + 1] == 0x49 && p_byteBuffer[i + 2] == 0x4B && p_byteBuffer[i + 3] == 0x4F &&
                           p_byteBuffer[i + 4] == 0x4E && p_byteBuffer[i + 5] == 0x20 && p_byteBuffer[i + 6] == 0x43 && p_byteBuffer[i + 7] == 0x4F &&
                           p_byteBuffer[i + 8] == 0x52 && p_byteBuffer[i + 9] == 0x50 && p_byteBuffer[i + 10] == 0x4F && p_byteBuffer[i + 11] == 0x52 &&
                           p_byteBuffer[i + 12] == 0x41 && p_byteBuffer[i + 13] == 0x54 && p_byteBuffer[i + 14] == 0x49 && p_byteBuffer[i + 15] == 0x4F && p_byteBuffer[i + 16] == 0x4E) {
                            result = true;
                            p_intFileTypeID = 92;
                            break;
                        } else if (p_byteBuffer[i] == 0x50 && p_byteBuffer[i + 1] == 0x45 && p_byteBuffer[i + 2] == 0x4E && p_byteBuffer[i + 3] == 0x54 &&
                           p_byteBuffer[i + 4] == 0x41 && p_byteBuffer[i + 5] == 0x58) {
                            result = true;
                            p_intFileTypeID = 94;
                            break;
                        }
                    }
                    if (!result) {
                        result = true;
                        p_intFileTypeID = 72;
                    }
                }
            } catch (Exception ex) {
                // Only the exception message is logged, without a stack trace, and the result is a
                // miss.
                result = false;
                ErrorLogger.Error(ex.Message);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Adds two bytes at 8 and 9 to each header byte order, giving 73 for one order and 74 for
        /// the other. The two ifs are not chained, but their header tests exclude each other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsCR2SignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x4D && p_byteBuffer[1] == 0x4D && p_byteBuffer[2] == 0x00 && p_byteBuffer[3] == 0x2A &&
                p_byteBuffer[8] == 0x43 && p_byteBuffer[9] == 0x52) {
                result = true;
                p_intFileTypeID = 73;
            }
            if (p_byteBuffer[0] == 0x49 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x2A && p_byteBuffer[3] == 0x00 &&
                p_byteBuffer[8] == 0x43 && p_byteBuffer[9] == 0x52) {
                result = true;
                p_intFileTypeID = 74;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 75.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsDBXSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0xCF && p_byteBuffer[1] == 0xAD && p_byteBuffer[2] == 0x12 && p_byteBuffer[3] == 0xFE) {
                result = true;
                p_intFileTypeID = 75;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 77. The first three equal those of IsWAVSignatureFound; byte 3
        /// tells them apart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsAEPSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x52 && p_byteBuffer[1] == 0x49 && p_byteBuffer[2] == 0x46 && p_byteBuffer[3] == 0x58) {
                result = true;
                p_intFileTypeID = 77;
            }
            return result;
        }

        /// <summary>
        /// Matches a twenty-byte run and returns itr + 20, just after it: 3000 gives 3020. The same
        /// twenty bytes begin the 32-byte run of IsINDDTrailerSignatureFound. The bound Length - 20
        /// keeps itr + 19 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsAEPTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 20; itr++) {
                    if (p_byteBuffer[itr] == 0x0a && p_byteBuffer[itr + 1] == 0x3c && p_byteBuffer[itr + 2] == 0x3f && p_byteBuffer[itr + 3] == 0x78 &&
                        p_byteBuffer[itr + 4] == 0x70 && p_byteBuffer[itr + 5] == 0x61 && p_byteBuffer[itr + 6] == 0x63 && p_byteBuffer[itr + 7] == 0x6b &&
                        p_byteBuffer[itr + 8] == 0x65 && p_byteBuffer[itr + 9] == 0x74 && p_byteBuffer[itr + 10] == 0x20 && p_byteBuffer[itr + 11] == 0x65 &&
                        p_byteBuffer[itr + 12] == 0x6e && p_byteBuffer[itr + 13] == 0x64 && p_byteBuffer[itr + 14] == 0x3d && p_byteBuffer[itr + 15] == 0x22 &&
                        p_byteBuffer[itr + 16] == 0x77 && p_byteBuffer[itr + 17] == 0x22 && p_byteBuffer[itr + 18] == 0x3f && p_byteBuffer[itr + 19] == 0x3e) {
                        OffsetFromStart = itr + 20;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Six bytes at 0, type 84, with no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsICOSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x00 && p_byteBuffer[1] == 0x00 && p_byteBuffer[2] == 0x01 && p_byteBuffer[3] == 0x00 &&
                p_byteBuffer[4] == 0x01 && p_byteBuffer[5] == 0x00) {
                result = true;
                p_intFileTypeID = 84;
            }
            return result;
        }

        /// <summary>
        /// Scans for a 51-byte run in which the bytes at odd offsets 1 to 49 are all zero, and
        /// returns itr + 51, just after it: a run at 10000 gives 10051. The bound Length - 51 keeps
        /// itr + 50 inside. Serves IDs 7 and 10.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsXLSTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 51; itr++) {
                    if (p_byteBuffer[itr] == 0x44 && p_byteBuffer[itr + 1] == 0x00 && p_byteBuffer[itr + 2] == 0x6f && p_byteBuffer[itr + 3] == 0x00 &&
                        p_byteBuffer[itr + 4] == 0x63 && p_byteBuffer[itr + 5] == 0x00 && p_byteBuffer[itr + 6] == 0x75 && p_byteBuffer[itr + 7] == 0x00 &&
                        p_byteBuffer[itr + 8] == 0x6D && p_byteBuffer[itr + 9] == 0x00 && p_byteBuffer[itr + 10] == 0x65 && p_byteBuffer[itr + 11] == 0x00 &&
                        p_byteBuffer[itr + 12] == 0x6E && p_byteBuffer[itr + 13] == 0x00 && p_byteBuffer[itr + 14] == 0x74 && p_byteBuffer[itr + 15] == 0x00 &&
                        p_byteBuffer[itr + 16] == 0x53 && p_byteBuffer[itr + 17] == 0x00 && p_byteBuffer[itr + 18] == 0x75 && p_byteBuffer[itr + 19] == 0x00 &&
                        p_byteBuffer[itr + 20] == 0x6D && p_byteBuffer[itr + 21] == 0x00 && p_byteBuffer[itr + 22] == 0x6D && p_byteBuffer[itr + 23] == 0x00 &&
                        p_byteBuffer[itr + 24] == 0x61 && p_byteBuffer[itr + 25] == 0x00 && p_byteBuffer[itr + 26] == 0x72 && p_byteBuffer[itr + 27] == 0x00 &&
                        p_byteBuffer[itr + 28] == 0x79 && p_byteBuffer[itr + 29] == 0x00 && p_byteBuffer[itr + 30] == 0x49 && p_byteBuffer[itr + 31] == 0x00 &&
                        p_byteBuffer[itr + 32] == 0x6e && p_byteBuffer[itr + 33] == 0x00 && p_byteBuffer[itr + 34] == 0x66 && p_byteBuffer[itr + 35] == 0x00 &&
                        p_byteBuffer[itr + 36] == 0x6f && p_byteBuffer[itr + 37] == 0x00 && p_byteBuffer[itr + 38] == 0x72 && p_byteBuffer[itr + 39] == 0x00 &&
                        p_byteBuffer[itr + 40] == 0x6d && p_byteBuffer[itr + 41] == 0x00 && p_byteBuffer[itr + 42] == 0x61 && p_byteBuffer[itr + 43] == 0x00 &&
                        p_byteBuffer[itr + 44] == 0x74 && p_byteBuffer[itr + 45] == 0x00 && p_byteBuffer[itr + 46] == 0x69 && p_byteBuffer[itr + 47] == 0x00 &&
                        p_byteBuffer[itr + 48] == 0x6F && p_byteBuffer[itr + 49] == 0x00 && p_byteBuffer[itr + 50] == 0x6E) {
                        OffsetFromStart = itr + 51;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Twenty bytes at 0, type 85. IsRawDataFound runs it second, right after the GIF check.
        /// CheckTrailerSignature sends ID 85 to the PDF search.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsPSSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x25 && p_byteBuffer[1] == 0x21 && p_byteBuffer[2] == 0x50 && p_byteBuffer[3] == 0x53 &&
                p_byteBuffer[4] == 0x2D && p_byteBuffer[5] == 0x41 && p_byteBuffer[6] == 0x64 && p_byteBuffer[7] == 0x6F &&
                p_byteBuffer[8] == 0x62 && p_byteBuffer[9] == 0x65 && p_byteBuffer[10] == 0x46 && p_byteBuffer[11] == 0x6F &&
                p_byteBuffer[12] == 0x6E && p_byteBuffer[13] == 0x74 && p_byteBuffer[14] == 0x2D && p_byteBuffer[15] == 0x31 &&
                p_byteBuffer[16] == 0x2E && p_byteBuffer[17] == 0x30 && p_byteBuffer[18] == 0x3A && p_byteBuffer[19] == 0x20) {
                result = true;
                p_intFileTypeID = 85;
            }
            return result;
        }

        /// <summary>
        /// Accepts only every second matching header: three buffers in a row with this header give
        /// true, false, true. A buffer without the header leaves the flag unchanged. The flag is
        /// static and set only here and in the static constructor, so the result for a header
        /// depends on how many matching headers any caller has passed before.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsINDDSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x06 && p_byteBuffer[1] == 0x06 && p_byteBuffer[2] == 0xED && p_byteBuffer[3] == 0xF5 &&
                p_byteBuffer[4] == 0xD8 && p_byteBuffer[5] == 0x1D && p_byteBuffer[6] == 0x46 && p_byteBuffer[7] == 0xE5 &&
                p_byteBuffer[8] == 0xBD && p_byteBuffer[9] == 0x31 && p_byteBuffer[10] == 0xEF && p_byteBuffer[11] == 0xE7 &&
                p_byteBuffer[12] == 0xFE && p_byteBuffer[13] == 0x74 && p_byteBuffer[14] == 0xB7 && p_byteBuffer[15] == 0x1D) {
                if (m_ItsFirstINDD) {
                    m_ItsFirstINDD = false;
                    result = true;
                    p_intFileTypeID = 86;
                } else
                    m_ItsFirstINDD = true;
            }
            return result;
        }

        /// <summary>
        /// Matches a 32-byte run and returns itr + 64, a fixed 32 bytes past the end of the run: a
        /// run at 5000 gives 5064. The first twenty bytes equal the run of
        /// IsAEPTrailerSignatureFound. The bound Length - 32 keeps itr + 31 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsINDDTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 32; itr++) {
                    if (p_byteBuffer[itr] == 0x0a && p_byteBuffer[itr + 1] == 0x3c && p_byteBuffer[itr + 2] == 0x3f && p_byteBuffer[itr + 3] == 0x78 &&
                        p_byteBuffer[itr + 4] == 0x70 && p_byteBuffer[itr + 5] == 0x61 && p_byteBuffer[itr + 6] == 0x63 && p_byteBuffer[itr + 7] == 0x6b &&
                        p_byteBuffer[itr + 8] == 0x65 && p_byteBuffer[itr + 9] == 0x74 && p_byteBuffer[itr + 10] == 0x20 && p_byteBuffer[itr + 11] == 0x65 &&
                        p_byteBuffer[itr + 12] == 0x6e && p_byteBuffer[itr + 13] == 0x64 && p_byteBuffer[itr + 14] == 0x3d && p_byteBuffer[itr + 15] == 0x22 &&
                        p_byteBuffer[itr + 16] == 0x77 && p_byteBuffer[itr + 17] == 0x22 && p_byteBuffer[itr + 18] == 0x3f && p_byteBuffer[itr + 19] == 0x3e &&
                        p_byteBuffer[itr + 20] == 0xfd && p_byteBuffer[itr + 21] == 0xce && p_byteBuffer[itr + 22] == 0xdb && p_byteBuffer[itr + 23] == 0x70 &&
                        p_byteBuffer[itr + 24] == 0xf7 && p_byteBuffer[itr + 25] == 0x86 && p_byteBuffer[itr + 26] == 0x4b && p_byteBuffer[itr + 27] == 0x4f &&
                        p_byteBuffer[itr + 28] == 0xa4 && p_byteBuffer[itr + 29] == 0xd3 && p_byteBuffer[itr + 30] == 0xc7 && p_byteBuffer[itr + 31] == 0x28) {
                        OffsetFromStart = itr + 64;
                        result = true;
                        break;
                    }
                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }
            return result;
        }

        /// <summary>
        /// Sixteen bytes at 0, type 87, with no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsRAFSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x46 && p_byteBuffer[1] == 0x55 && p_byteBuffer[2] == 0x4A && p_byteBuffer[3] == 0x49 &&
                p_byteBuffer[4] == 0x46 && p_byteBuffer[5] == 0x49 && p_byteBuffer[6] == 0x4C && p_byteBuffer[7] == 0x4D &&
                p_byteBuffer[8] == 0x43 && p_byteBuffer[9] == 0x43 && p_byteBuffer[10] == 0x44 && p_byteBuffer[11] == 0x2D &&
                p_byteBuffer[12] == 0x52 && p_byteBuffer[13] == 0x41 && p_byteBuffer[14] == 0x57 && p_byteBuffer[15] == 0x20) {
                result = true;
                p_intFileTypeID = 87;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 88, with no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsPATSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x38 && p_byteBuffer[1] == 0x42 && p_byteBuffer[2] == 0x50 && p_byteBuffer[3] == 0x54) {
                result = true;
                p_intFileTypeID = 88;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 89.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsX3FSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x46 && p_byteBuffer[1] == 0x4F && p_byteBuffer[2] == 0x56 && p_byteBuffer[3] == 0x62) {
                result = true;
                p_intFileTypeID = 89;
            }
            return result;
        }

        /// <summary>
        /// Finds a four-byte tag and returns itr + 76, a fixed distance. Because the scan stops at
        /// Length - 77, a tag in the last 76 bytes is not found, and the offset is always a valid
        /// index in the buffer.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsX3FTrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 76; itr++) {
                    if (p_byteBuffer[itr] == 0x53 && p_byteBuffer[itr + 1] == 0x45 && p_byteBuffer[itr + 2] == 0x43 && p_byteBuffer[itr + 3] == 0x64
                        ) {
                        OffsetFromStart = itr + 76;
                        result = true;
                        break;
                    }

                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }

            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 90, with no case in CheckTrailerSignature.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsCABSignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x4D && p_byteBuffer[1] == 0x53 && p_byteBuffer[2] == 0x43 && p_byteBuffer[3] == 0x46) {
                result = true;
                p_intFileTypeID = 90;
            }
            return result;
        }

        /// <summary>
        /// Four bytes at 0, type 95.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsFH9SignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[0] == 0x41 && p_byteBuffer[1] == 0x47 && p_byteBuffer[2] == 0x44 && p_byteBuffer[3] == 0x34) {
                result = true;
                p_intFileTypeID = 95;
            }
            return result;
        }

        /// <summary>
        /// Matches an eight-byte run and returns itr + 10, two bytes past the run. The scan stops
        /// at Length - 11, so the offset is at most Length - 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsFH9TrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 10; itr++) {
                    if (p_byteBuffer[itr] == 0x50 && p_byteBuffer[itr + 1] == 0x52 && p_byteBuffer[itr + 2] == 0x56 && p_byteBuffer[itr + 3] == 0x57 &&
                        p_byteBuffer[itr + 4] == 0x41 && p_byteBuffer[itr + 5] == 0x47 && p_byteBuffer[itr + 6] == 0x44 && p_byteBuffer[itr + 7] == 0x32
                        ) {
                        OffsetFromStart = itr + 10;
                        result = true;
                        break;
                    }

                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }

            return result;
        }

        /// <summary>
        /// Tests only bytes 26 to 35, so bytes 0 to 25 can hold anything; a match gives 96. It is
        /// last in IsRawDataFound, so the 3 it sets on a miss is what the chain reports when
        /// nothing matches. Reading index 35 without a length test is why that chain needs at least
        /// 36 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool IsFH11SignatureFound(ref byte[] p_byteBuffer, out int p_intFileTypeID) {
            bool result = false;
            p_intFileTypeID = 3;
            if (p_byteBuffer[26] == 0x46 && p_byteBuffer[27] == 0x72 && p_byteBuffer[28] == 0x65 && p_byteBuffer[29] == 0x65 &&
                p_byteBuffer[30] == 0x48 && p_byteBuffer[31] == 0x61 && p_byteBuffer[32] == 0x6e && p_byteBuffer[33] == 0x64 &&
                p_byteBuffer[34] == 0x31 && p_byteBuffer[35] == 0x31) {
                result = true;
                p_intFileTypeID = 96;
            }
            return result;
        }

        /// <summary>
        /// Matches an eleven-byte run from itr to itr + 10 and returns itr + 10, the index of the
        /// run's last byte: a run at 400 gives 410. The bound Length - 10 keeps itr + 10 inside.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsFH11TrailerSignatureFound(ref byte[] p_byteBuffer, out int OffsetFromStart) {
            bool result = false;
            OffsetFromStart = -1;
            int itr = 0;
            try {
                for (itr = 1; itr < p_byteBuffer.Length - 10; itr++) {
                    if (p_byteBuffer[itr] == 0x46 && p_byteBuffer[itr + 1] == 0x6c && p_byteBuffer[itr + 2] == 0x61 && p_byteBuffer[itr + 3] == 0x74 &&
                        p_byteBuffer[itr + 4] == 0x65 && p_byteBuffer[itr + 5] == 0x44 && p_byteBuffer[itr + 6] == 0x65 && p_byteBuffer[itr + 7] == 0x63 &&
                        p_byteBuffer[itr + 8] == 0x6F && p_byteBuffer[itr + 9] == 0x64 && p_byteBuffer[itr + 10] == 0x65
                        ) {
                        OffsetFromStart = itr + 10;
                        result = true;
                        break;
                    }

                }
            } catch (Exception exp) {
                // An exception is reported as success at itr + 1.
                OffsetFromStart = itr + 1;
                result = true;
                ErrorLogger.Error(exp);
            }

            return result;
        }
    }
}
