using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SignedUrl.Helpers
{
    /// <summary>
    /// Helpers for embedded resources and raw struct marshalling.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Does nothing if the resource name is not found. Otherwise it creates or overwrites the
        /// target file.
        /// </summary>
        public static void ExtractSaveResource(string filename, string location)
        {
            using (Stream resourceToSave = Assembly.GetExecutingAssembly().GetManifestResourceStream(filename))
            {
                if (resourceToSave != null)
                {
                    using (var streamToResourceLocation = File.Create(Path.Combine(location, filename)))
                    {
                        resourceToSave.CopyTo(streamToResourceLocation);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a struct from the start of the buffer. Returns null for a null, empty or too-short
        /// buffer. Extra trailing bytes are ignored.
        /// </summary>
        public static object Deserialize(byte[] rawdatas, System.Type anytype)
        {
            int rawsize = Marshal.SizeOf(anytype);

            if (rawdatas == null || rawdatas.Length == 0 || rawsize > rawdatas.Length)
            {
                return null;
            }

            // Pinning keeps the array from moving while PtrToStructure reads from its address.
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            object anything = Marshal.PtrToStructure(handle.AddrOfPinnedObject(), anytype);
            handle.Free();

            return anything;
        }

        /// <summary>
        /// The buffer size comes from the marshalled layout, so ByValArray fields take their
        /// SizeConst length.
        /// </summary>
        public static byte[] Serialize(object anything)
        {
            byte[] rawdatas = new byte[Marshal.SizeOf(anything)];
            GCHandle handle = GCHandle.Alloc(rawdatas, GCHandleType.Pinned);
            System.IntPtr pBuffer = handle.AddrOfPinnedObject();
            Marshal.StructureToPtr(anything, pBuffer, false);
            handle.Free();

            return rawdatas;
        }
    }
}
