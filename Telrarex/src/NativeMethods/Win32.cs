/*
 * Detects a MIME type from file content by passing at most the first 256 bytes to urlmon's
 * FindMimeFromData. FindMimeFromFile opens the file for shared reading and hands the stream to
 * FindMimeFromStream, which puts the caller's stream position back and then copies and frees the
 * native result string.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Telrarex.NativeMethods
{
    internal static class Win32
    {
        [DllImport("urlmon.dll", CharSet = CharSet.Auto)]
        static extern UInt32 FindMimeFromData(UInt32 pBC,
            [MarshalAs(UnmanagedType.LPStr)] String pwzUrl,
            [MarshalAs(UnmanagedType.LPArray)] byte[] pBuffer,
            UInt32 cbSize,
            [MarshalAs(UnmanagedType.LPStr)] String pwzMimeProposed,
            UInt32 dwMimeFlags,
            out IntPtr ppwzMimeOut,
            UInt32 dwReserverd);

        public static string FindMimeFromFile(string filename)
        {
            if (!File.Exists(filename))
                throw new FileNotFoundException(filename + " not found");

            using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                return FindMimeFromStream(fs);
            }
        }

        /// <summary>
        /// The stream must support Length and seeking. Those calls sit outside the try, so their
        /// exceptions reach the caller instead of producing the fallback value.
        /// </summary>
        public static string FindMimeFromStream(Stream fileStream)
        {
            long origPos = fileStream.Position;
            byte[] buffer = new byte[256];
            
            int length = fileStream.Length >= 256 ? 256 : (int)fileStream.Length;
            fileStream.Seek(0, SeekOrigin.Begin);
            fileStream.Read(buffer, 0, length);
            // A caller positioned at offset 500 is back at 500 after the sniff.
            fileStream.Position = origPos;

            try
            {
                IntPtr mimeTypePtr;
                // Only the bytes actually read are passed, so short content is judged without
                // its zero padding.
                FindMimeFromData(0, null, buffer, (UInt32)length, null, 0, out mimeTypePtr, 0);
                string mime = Marshal.PtrToStringUni(mimeTypePtr);
                // The result string is COM-allocated, so it is freed with FreeCoTaskMem once
                // PtrToStringUni has copied it.
                Marshal.FreeCoTaskMem(mimeTypePtr);

                return mime;
            }
            catch (Exception)
            {
                // A failure in the native call or in marshalling gives this fixed value instead of
                // an exception.
                return "unknown/unknown";
            }
        }
    }
}
